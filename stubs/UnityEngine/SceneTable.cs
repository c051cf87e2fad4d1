// Stand-in for what the app's Unity scene and prefabs hold: the fixed number of objects in inspector lists/arrays
// that the code indexes ("Script.field" = count). Every other list or array stays as the code leaves it.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Engine
    {
        [ModuleInitializer]
        internal static void SceneTable()
        {
            // BookQuizDiagramScript's series-complete and like-book popups: Labels[0..1], Buttons[0..1]
            FillCounts["UIPopupContainer.Labels"] = 2;
            FillCounts["UIPopupContainer.Buttons"] = 2;
        }
    }
}
