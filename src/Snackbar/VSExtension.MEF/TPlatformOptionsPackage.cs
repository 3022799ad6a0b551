/*
 * Registers a Visual Studio package whose only job is to show an options page under TPlatform >
 * IDE with one boolean setting.
 */
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;

namespace VALRELIO.Studio.VSExtension.MEF
{
    [PackageRegistration(UseManagedResourcesOnly = true, AllowsBackgroundLoading = true)]
    [Guid("59AF20BF-E89D-4EE3-AC69-788C578330EA")]
    [ProvideOptionPage(typeof(IDEOptionPage), "TPlatform", "IDE", 0, 0, true)]
    public sealed class TPlatformOptionsPackage : AsyncPackage
    {
    }

    public class IDEOptionPage : DialogPage
    {
        //保存时格式化
        public bool FormatWhenSave { get; set; } = true;
    }
}
