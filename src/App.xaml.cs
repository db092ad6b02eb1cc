/*
 * Builds the application's GardavoPack at startup from the command line, then opens
 * MainWindow.xaml. With no arguments the pack name "GardaVoPack" is used. With exactly one
 * argument that names an existing file, that path with its extension stripped is used. In every
 * other case CurrentPack stays null, yet the main window still starts. Any exception shows a
 * message box and shuts the application down. On exit, the pack's entry point, when present,
 * receives OnExit.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace EldaNo
{
    public partial class App : Application
    {
        /// <summary>
        /// Typed shortcut that the actions and controls use to reach CurrentPack and MainWindow.
        /// </summary>
        public static App CurrentCast
        {
            get { return Application.Current as App; }
        }

        public GardavoPack CurrentPack;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            List<string> args = Environment.GetCommandLineArgs().ToList();
            // Index 0 of GetCommandLineArgs is the executable path, so removing it leaves only the
            // user's arguments.
            args.RemoveAt(0);

            try
            {
                if (args.Count == 1)
                {
                    if (File.Exists(args[0]))
                    {
                        // Example: "C:\packs\demo.gvp" becomes "C:\packs\demo", while a path
                        // without an extension is passed unchanged.
                        if (string.IsNullOrEmpty(Path.GetExtension(args[0])))
                            CurrentPack = new GardavoPack(args[0]);
                        else
                            CurrentPack = new GardavoPack(args[0].Replace(Path.GetExtension(args[0]), ""));
                    }
                }
                else if (args.Count == 0)
                {
                    CurrentPack = new GardavoPack("GardaVoPack");
                }

                StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.RelativeOrAbsolute);
            }
            catch (FileNotFoundException ex)
            {
                MessageBox.Show(ex.Message, "GardaVo Error");
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("An error has occured while loading the GardaVo pack: {0}\n\n{1}", ex.Message, ex.StackTrace), "GardaVo Error");
                Application.Current.Shutdown();
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Both checks are needed, since startup can leave the pack null and a pack may have no
            // entry point.
            if (CurrentPack != null)
                if (CurrentPack.PackEntryPoint != null) CurrentPack.PackEntryPoint.OnExit();
        }

    }
}
