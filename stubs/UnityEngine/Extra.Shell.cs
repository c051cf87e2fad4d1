// Stand-in for what the Unity scene holds for the app's shell scripts: fixed-size inspector arrays (Engine.FillCounts entries)
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Engine
    {
        // UIPopupContainer (series-complete and like-book popups in BookQuizDiagramScript): Labels[0..1], Buttons[0..1]
        [ModuleInitializer]
        internal static void ShellFillCounts()
        {
            FillCounts["UIPopupContainer.Labels"] = 2;
            FillCounts["UIPopupContainer.Buttons"] = 2;
        }
    }
}
