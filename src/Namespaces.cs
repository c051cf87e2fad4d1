// Namespaces that first-commit files import with `using` but that hold nothing the app uses.
namespace Lorleria.Farm.zentaro { }
namespace LorleriaText { }
namespace LorleriaText.RoadBook { }
namespace Lorleria.Popup { }
namespace Lorleria.Http.test { }
namespace LORLERIA.Common { }
namespace LORLERIA.Content { }
namespace DUI { }
namespace Skeleton.Http { }
namespace Common.Log { }
namespace DrawingUI.Example { }

namespace Lorleria
{
    // `using LoopScrollRect;` (a namespace) hides the plugin's UnityEngine.UI.LoopScrollRect in files of namespace Lorleria.*;
    // this name is found first there and is the plugin's class.
    public class LoopScrollRect : UnityEngine.UI.LoopScrollRect { }
}
