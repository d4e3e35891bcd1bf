// Stand-in for the closed reader and writer libraries' shared types (scan settings and mailbox
// items). Only the members the project uses; see README.md.
namespace TORTEZA.MailExaminerCommon
{
    public enum Mode { EXHAUSTIVE }

    public enum ScanType { REMOVABLE_MEDIA }

    public class AttachFilterOptions
    {
        public bool ExcludeAll;
        public bool ExcludeSpecific;
        public string[] ExtToExclude;
    }

    public class GetParams
    {
        public AttachFilterOptions AttachFilter;
        public Mode EnumMode;
    }

    /// <summary>
    /// Which item kinds a scan raises: bChkAll raises every kind.
    /// </summary>
    public class CheckItemType
    {
        public bool bChkAll;
        public bool bCkhCalendar;
        public bool bCkhContact;
        public bool bCkhDistList;
        public bool bCkhJournal;
        public bool bCkhMail;
        public bool bCkhNote;
        public bool bCkhTask;
    }
}

namespace TORTEZA.SysMessagingItems
{
    public enum IPMClassType { MAIL, CALENDAR, TASK, OTHER }

    /// <summary>
    /// The ID of an item: the folder that holds it.
    /// </summary>
    public class ItemID
    {
        public object m_objFolderID;
    }

    public class Folder
    {
        public object m_objFolderID;
        public string m_folderPath;
    }

    public class GenericMessageItem
    {
        public IPMClassType m_objIPMClassType;
    }

    public class Mail : GenericMessageItem
    {
        public ItemID m_objMailID;
        public string m_strFolderPath;
    }

    public class AppointmentItem : GenericMessageItem
    {
        public ItemID Appointment_ID;
        public string FolderPath;
    }

    public class DocumentItem : GenericMessageItem
    {
        public ItemID Doc_ID;
        public string FolderPath;
    }

    public class TaskItem : GenericMessageItem
    {
        public ItemID Task_ID;
        public string FolderPath;
    }

    public class ContactItem : GenericMessageItem { }

    public class DistListItem : GenericMessageItem { }

    public class JournalItem : GenericMessageItem { }
}
