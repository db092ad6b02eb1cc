/*
 * Loads a pack named by the caller. It finds packName.xml in the current directory or else beside
 * the executing assembly, loads the same-named DLL next to that file, and creates the first class
 * that implements an interface named IPackEntryPoint. It then deserializes the XML into
 * GardavoSettings, checks the assembly for the branding resource named in the settings, and merges
 * theme.xaml and user.theme.xaml from it into the application resources. The order matters:
 * AssemblyName must be set before the pack URIs are built, and Settings before BrandingFile is
 * read.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using EldaNo.Configuration;
using System.Xml.Serialization;
using System.Xml;
using System.Linq;

namespace EldaNo
{
    public class GardavoPack
    {
        /// <summary>
        /// Gets assemble containing gardavo
        /// </summary>
        public Assembly Assembly { get; private set; }
        /// <summary>
        /// Assembly Name containing pack
        /// </summary>
        public string AssemblyName { get; private set; }

        /// <summary>
        /// The pack configuration settings
        /// </summary>
        public GardavoSettings Settings { get; private set; }
        /// <summary>
        /// Determines if this pack is using custom domain specific
        /// branding
        /// </summary>
        public bool UsingCustomBranding = false;
        /// <summary>
        /// Stores the path of the custom branding file
        /// </summary>
        public Uri BrandingUri = null;

        /// <summary>
        /// Stays null when no class in the pack assembly implements an interface with that name.
        /// </summary>
        public IPackEntryPoint PackEntryPoint;


        #region Constructors
        public GardavoPack(string packName)
        {
            string xmlPath = null;
            try
            {
                // Give the local xml precendece over the embedded one
                xmlPath = Path.Combine(Environment.CurrentDirectory, packName + ".xml");
                // For packName "demo" the file "demo.xml" in the working directory is tried first;
                // the binary directory is only a fallback.
                if (!File.Exists(xmlPath))
                {
                    xmlPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), packName + ".xml");
                    if (!File.Exists(xmlPath))
                    {
                        // error! We didn't find the correct config file.
                        throw new FileNotFoundException(String.Format("Unable to find configuration xml"
                                + "\n\nCurrect Directory: {0}\nBinary Directory: {1}",
                                Path.Combine(Environment.CurrentDirectory, packName + ".xml"),
                                xmlPath), xmlPath);
                    }
                    
                }
                // The DLL path comes from the XML path with its extension swapped, e.g.
                // "C:\app\demo.xml" becomes "C:\app\demo.dll", so both files must sit together.
                Assembly = Assembly.LoadFrom(Path.ChangeExtension(xmlPath, ".dll"));
                AssemblyName = Assembly.GetName().Name;
                // find the entry point for the pack
                var entryType = (from type in Assembly.GetTypes()
                                     where type.IsClass
                                     from interfaceType in type.GetInterfaces()
                                 where interfaceType.Name == "IPackEntryPoint"
                                 select type).FirstOrDefault();

                // The match is by the interface's simple name only, and the instance is built
                // through Assembly.CreateInstance, so the class needs a public parameterless
                // constructor; a failed cast or constructor lands in the general catch below.
                if (entryType != null) PackEntryPoint = (IPackEntryPoint)Assembly.CreateInstance(entryType.FullName);
            }
            catch (System.IO.FileNotFoundException ex)
            {
                // Caught on its own so a missing XML file reaches the caller as
                // FileNotFoundException instead of being wrapped by the general handler.
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other failure while loading the assembly, scanning its types or creating the
                // entry point is wrapped with the paths and the inner message.
                throw new Exception(String.Format("Unable to load assembly\n\nCurrent Directory: {0}\nBinary Directory: {1}: \n\n{2}",
                                                                Path.Combine(Environment.CurrentDirectory, packName + ".dll"),
                                                                packName, ex.Message), ex);
            }

            try
            {
                var serializer = new XmlSerializer(typeof(GardavoSettings));
                using (var stream = File.OpenRead(xmlPath))
                {
                    // DTDs are prohibited and no resolver is set, so the settings file cannot pull
                    // in external entities.
                    var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    using (var reader = XmlReader.Create(stream, readerSettings))
                    {
                        Settings = (GardavoSettings)serializer.Deserialize(reader);
                    }
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to read gardavo xml configuration file: \n" + xmlPath, ex);
            }

            // Check for the branding file
            try
            {
                // A pack URI of the form "/Demo;component/brand.png" addresses a resource compiled
                // into the pack assembly.
                BrandingUri = new Uri("/" + AssemblyName + ";component/" + this.Settings.BrandingFile, UriKind.RelativeOrAbsolute);
                // A missing resource ends in an exception that the empty catch absorbs, leaving
                // UsingCustomBranding false.
                var sri = Application.GetResourceStream(BrandingUri);
                using (var stream = sri.Stream)
                {
                    stream.Close();
                    // The flag is set only after the resource stream was actually obtained.
                    UsingCustomBranding = true;
                }
            }
            catch (Exception)
            {
                // there was no custom branding file
            }

            //Dynamically load user resource
            try
            {
                // Both theme files are optional; a pack without them leaves the application
                // resources unchanged.
                var dictionary = Application.LoadComponent(new Uri("/" + AssemblyName + ";component/theme.xaml", UriKind.Relative)) as ResourceDictionary;
                Application.Current.Resources.MergedDictionaries.Add(dictionary);
            }
            catch (Exception)
            {

            }


            try
            {
                // Added after theme.xaml, so its keys take precedence, since later merged
                // dictionaries are searched first.
                var dictionary = Application.LoadComponent(new Uri("/" + AssemblyName + ";component/user.theme.xaml", UriKind.Relative)) as ResourceDictionary;
                Application.Current.Resources.MergedDictionaries.Add(dictionary);
            }
            catch (Exception)
            {

            }
        }
        #endregion

    }
}
