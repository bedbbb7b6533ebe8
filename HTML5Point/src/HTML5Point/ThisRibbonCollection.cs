/// <intellisense>
/// !!! Please do not modify. !!!
/// This file reflects the Microsoft Visual Studio Ribbon Designer and allows IntelliSense
/// </intellisense>
namespace HTML5Point
{
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Windows.Forms;
    using Microsoft.Office.Tools.Ribbon;
    using Microsoft.Office.Core;

    [GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "9.0.0.0")]
    [DebuggerNonUserCodeAttribute()]
    internal sealed class ThisRibbonCollection : RibbonReadOnlyCollection
    {
        public ThisRibbonCollection()
        {
        }
    }
}
