// Namespaces that the library's usings name and that hold no type.
namespace JALTEVIK.API.Event { }
namespace JALTEVIK.Entities.BusinessProcedures { }
namespace JALTEVIK.Entities.Event { }
namespace JALTEVIK.BusinessLogic.Utils { }
namespace JALTEVIK.BusinessLogic.Channels { }
namespace JALTEVIK.BusinessLogic.Archive.ViewModel { }
namespace JALTEVIK.BusinessLogic.Archive.ChannelManagers { }
namespace JALTEVIK.BusinessLogic.Archive.RecordThreads { }
namespace JALTEVIK.Data.Interactors { }
namespace JALTEVIK.BusinessLogic.Properties { }
namespace JALTEVIK.VSS_Proxy { }
namespace API { }
