// Namespaces of the game that files name in a using directive but take nothing from.

namespace Assets.Scripts { }
namespace ClubPenguin { }
namespace Dalvizo.Models { }
namespace Dalvizo.Settings { }
namespace Dalvizo.Shared { }
namespace Minotia.Analytics { }
namespace Minotia.Data { }
namespace Minotia.Loaders { }
namespace Minotia.Model { }
namespace Minotia.ThirdParty.RestKit.Detail.Common { }
namespace Minotia.UI { }
namespace Minotia.Utils.MathHelpers { }
namespace SerializableList { }
namespace Synapse.Compatibility.v1 { }
namespace UI.Oculus { }
namespace UnityToolbag { }
