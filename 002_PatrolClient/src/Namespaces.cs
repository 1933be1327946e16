/*
 * Namespaces that files of the client import and that nothing fills. A namespace declared only
 * inside another assembly does not exist here, so the empty declarations are made in the client.
 * (PatrolClient.MahApps and PatrolClient.Enum are not declared: inside PatrolClient.* they would
 * hide the MahApps namespace and System.Enum.)
 */
namespace PatrolModel.Data { }
namespace PatrolModel.Devices { }
namespace PatrolModel.Patrols { }
namespace PatrolModel.Plans { }
namespace PatrolModel.Print { }
namespace PatrolModel.Static { }
namespace PatrolModel.Traces { }
namespace PatrolModel.Utils { }
namespace PatrolWebApi.Common { }
namespace PatrolClient.Page { }
namespace PatrolClient.Print.Model { }
namespace PatrolClient.Properties { }
namespace PatrolClient.Resources { }
namespace PatrolClient.SharedViewModel { }
namespace PatrolClient.Tools.Dialog { }
namespace PatrolClientCommonLib.ViewModel { }
namespace ViewContainer { }
namespace Microsoft.Runtime.CompilerServices { }
