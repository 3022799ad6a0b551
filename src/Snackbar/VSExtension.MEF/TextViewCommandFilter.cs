/*
 * Puts a command filter on each editable text view that rewrites the clipboard's RTF after a copy,
 * and can format the document and sort usings before a save. The MEF listener is called when a
 * view is created, gets its WPF view, and attaches one CommandFilter per view. The filter inserts
 * itself into the view's command chain and keeps the next handler. Exec handles the copy and save
 * commands and passes every command on to that next handler. QueryStatus always defers to the next
 * handler.
 */
using System;
using System.ComponentModel.Composition;
using System.Text.RegularExpressions;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using System.Windows;

namespace VALRELIO.Studio.VSExtension.MEF
{
    [Export(typeof(IVsTextViewCreationListener))]
    [ContentType("text")]
    [TextViewRole(PredefinedTextViewRoles.Editable)]
    internal sealed class TextViewCommandFilter : IVsTextViewCreationListener
    {
        [Import]
        internal SVsServiceProvider ServiceProvider = null;

        [Import]
        internal IVsEditorAdaptersFactoryService AdapterService = null;

        public void VsTextViewCreated(IVsTextView textViewAdapter)
        {
            var view = AdapterService.GetWpfTextView(textViewAdapter);
            // Adapters without a WPF view get no filter.
            if (view == null)
                return;

            var dte = ServiceProvider.GetService(typeof(DTE)) as DTE;
            // The singleton property keeps a view to one filter, even if this callback runs again
            // for the same view.
            view.Properties.GetOrCreateSingletonProperty(() => new CommandFilter(textViewAdapter, dte));
        }
    }

    internal sealed class CommandFilter : IOleCommandTarget
    {
        IOleCommandTarget nextCommandHandler;
        private DTE dte = null;

        //保存时格式化
        bool _formatWhenSave;

        internal CommandFilter(IVsTextView adapter, DTE dte)
        {
            this.dte = dte;
            _formatWhenSave = true;
            // Formatting on save defaults to true unless the IDE settings hold a FormatWhenSave
            // value. That value must parse as a bool, or the constructor throws before the filter
            // is added.
            var ideProperties = dte.get_Properties("TPlatform", "IDE");
            if (ideProperties != null)
            {
                var formatWhenSaveConfig = ideProperties.Item("FormatWhenSave");
                if (formatWhenSaveConfig != null)
                {
                    var formatSaveStr = formatWhenSaveConfig.Value.ToString();
                    _formatWhenSave = bool.Parse(formatSaveStr);
                }
            }
            // Registration returns the previous target, which all handled and unhandled commands
            // are forwarded to.
            adapter.AddCommandFilter(this, out nextCommandHandler);
        }

        public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            int retVal = 0;
            try
            {
                if ((pguidCmdGroup == VSConstants.VSStd2K && nCmdID == (uint)VSConstants.VSStd2KCmdID.COPY)//Ctrl+C
                    || (pguidCmdGroup == VSConstants.GUID_VSStandardCommandSet97 && nCmdID == (uint)VSConstants.VSStd97CmdID.Copy))//右键菜单复制
                {
                    // The copy runs first, so the clipboard already holds the editor's formats
                    // when they are read back.
                    retVal = nextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
                    var clip = Clipboard.GetDataObject();
                    if (clip.GetDataPresent(DataFormats.Rtf))
                    {
                        var rtf = clip.GetData(DataFormats.Rtf) as string;
                        var newRtf = Regex.Replace(rtf, @"\\uinput2(?<uc>\\u-?\d*)\s..", m => m.Groups["uc"].Value + "?");
                        DataObject newDataObject = new DataObject();
                        // Every format is copied into the new object, and only the RTF text is
                        // swapped, so plain text and other formats stay as they were.
                        foreach (var formatName in clip.GetFormats())
                        {
                            newDataObject.SetData(formatName, formatName == DataFormats.Rtf ? newRtf : clip.GetData(formatName));
                        }
                        Clipboard.SetDataObject(newDataObject, true);
                    }
                    return retVal;
                }
                else if (_formatWhenSave && pguidCmdGroup == VSConstants.GUID_VSStandardCommandSet97 && (nCmdID == (uint)VSConstants.VSStd97CmdID.Save
                      || nCmdID == (uint)VSConstants.VSStd97CmdID.SaveProjectItem))//Ctrl+S 右键菜单保存
                {
                    // Formatting and sorting run before the save is forwarded, so the saved file
                    // holds the changed text.
                    dte.ExecuteCommand("Edit.FormatDocument", "");
                    dte.ExecuteCommand("Edit.SortUsings", "");
                    retVal = nextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
                    return retVal;
                }
            }
            catch (System.Exception ex)
            {
            }
            // Other commands reach this point. So does any exception thrown in the branches above,
            // and the command is then passed on unchanged.
            retVal = nextCommandHandler.Exec(ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
            return retVal;

        }

        public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            return nextCommandHandler.QueryStatus(ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
        }

    }
}
