/*
 * A XAML trigger action that edits MainWindow.CustomDocuments, a dictionary from a temporary
 * document id to a list of document names. Add mode appends DocumentToCopy to the list under
 * TempDocumentId, creating the list on first use. Remove mode takes the name out of that list.
 * Both the key and the entries are lowercased, so matching ignores case. Nothing happens when
 * either name is empty or there is no App.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;

namespace EldaNo.Interactivity
{
    public class BuildDocumentAction : TriggerAction<DependencyObject>
    {
        // ***********************************************************
        //  Enum
        // ***********************************************************
        public enum CopyModes
        {
            Add,
            Remove
        }

        // ***********************************************************
        //  Properties
        // ***********************************************************
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode",
            typeof(CopyModes),
            typeof(BuildDocumentAction),
            new UIPropertyMetadata(CopyModes.Add));

        /// <summary>
        /// Plain CLR properties set from XAML; only Mode is a dependency property and so can be
        /// bound.
        /// </summary>
        public string TempDocumentId { get; set; }
        public string DocumentToCopy { get; set; }
        public CopyModes Mode
        {
            get { return (CopyModes)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        // ***********************************************************
        //  Methods
        // ***********************************************************
        protected override void Invoke(object o)
        {
            if (!string.IsNullOrEmpty(TempDocumentId) &&
                !string.IsNullOrEmpty(DocumentToCopy) &&
                App.CurrentCast != null)
            {
                // The cast throws InvalidCastException if the main window is of another type.
                MainWindow win = (MainWindow)App.CurrentCast.MainWindow;
                List<string> docs;

                if (Mode == CopyModes.Add)
                {
                    // Lowercasing the key means, for example, "Temp1" and "temp1" share one list.
                    if (!win.CustomDocuments.ContainsKey(TempDocumentId.ToLower()))
                        win.CustomDocuments.Add(TempDocumentId.ToLower(), new List<string>());

                    docs = win.CustomDocuments[TempDocumentId.ToLower()];
                    // The Contains check keeps the same document from being listed twice.
                    if (!docs.Contains(DocumentToCopy.ToLower()))
                        docs.Add(DocumentToCopy.ToLower());
                }
                else
                {
                    // Removing from an id with no list does nothing, and a list emptied here stays
                    // in the dictionary.
                    if (win.CustomDocuments.ContainsKey(TempDocumentId.ToLower()))
                    {
                        docs = win.CustomDocuments[TempDocumentId.ToLower()];
                        if (docs.Contains(DocumentToCopy.ToLower()))
                            docs.Remove(DocumentToCopy.ToLower());
                    }
                }
            }
        }
    }
}
