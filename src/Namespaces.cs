// using 만 하고 쓰지 않는 네임스페이스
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
    // Lorleria.* 에서는 using LoopScrollRect; 네임스페이스가 플러그인 클래스를 가리므로 이 이름을 먼저 찾게 함
    public class LoopScrollRect : UnityEngine.UI.LoopScrollRect { }
}
