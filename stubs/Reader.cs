// Stand-in for the closed mailbox reader library, which needs a mail server's client. A source
// is a text file, one entry a line: "Folder,<path>", "Mail,<path>" or "Calendar,<path>".
// See README.md.
using System.IO;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.Reader
{
    public delegate void MailFound(object p_obj);
    public delegate void MailboxFound(object p_obj);
    public delegate void FolderFound(object p_obj);
    public delegate void TaskFound(TaskItem p_objTask);
    public delegate void JournalFound(JournalItem p_objJournal);
    public delegate void DistributionListFound(DistListItem p_objDistList);
    public delegate void ContactFound(ContactItem p_objContact);
    public delegate void CalendarFound(AppointmentItem p_objAppointment);
    public delegate void UpdatePercentage(int p_iPercentage);
    public delegate void FolderItemsCompletion(ClsFolderCompletion p_ClsFolderCompletion);

    public class ClsFolderCompletion { }

    public class ScanParams
    {
        public ScanType m_objScanType;
        public GetParams m_objGetParams;
        public CheckItemType m_ObjScanObjectList;
        public bool m_bSkipSystemFolders;
    }
}

namespace TORTEZA.Reader.Reader2
{
    public interface IReader2
    {
        event MailFound eGetMail;
        event MailboxFound eGetMailbox;
        event FolderFound eGetFolder;
        event TaskFound eventTaskFound;
        event JournalFound eventJournalFound;
        event DistributionListFound eventDistListFound;
        event ContactFound eventContactFound;
        event CalendarFound eventCalendarFound;
        event UpdatePercentage eGetPercentage;
        event FolderItemsCompletion eFolderItemsCompletion;

        bool Scan(ScanParams p_objScanParams);
    }
}

namespace TORTEZA.NSFReader
{
    using TORTEZA.Reader;
    using TORTEZA.Reader.Reader2;

    public class NSFCreateParam
    {
        public string m_strSourcePath;
        public string m_strDestinationPath;
        public string DominoClientPassword;
    }

    public class NSFFactory
    {
        /// <summary>
        /// Returns a reader over the source path. The id and the password are taken, not checked.
        /// </summary>
        public IReader2 CreateInstance(NSFCreateParam p_objParams, string p_strId)
        {
            return new SourceReader(p_objParams.m_strSourcePath);
        }
    }

    internal class SourceReader : IReader2
    {
        private readonly string _string_source;

        public event MailFound eGetMail;
        public event MailboxFound eGetMailbox;
        public event FolderFound eGetFolder;
        public event TaskFound eventTaskFound;
        public event JournalFound eventJournalFound;
        public event DistributionListFound eventDistListFound;
        public event ContactFound eventContactFound;
        public event CalendarFound eventCalendarFound;
        public event UpdatePercentage eGetPercentage;
        public event FolderItemsCompletion eFolderItemsCompletion;

        public SourceReader(string source)
        {
            _string_source = source;
        }

        /// <summary>
        /// Raises one event a line, for the kinds the scan asks for. A source that can't be read
        /// throws.
        /// </summary>
        public bool Scan(ScanParams p_objScanParams)
        {
            CheckItemType check = p_objScanParams.m_ObjScanObjectList;
            foreach (string line in File.ReadAllLines(_string_source))
            {
                int comma = line.IndexOf(',');
                if (comma < 0)
                    continue;
                string kind = line.Substring(0, comma);
                string path = line.Substring(comma + 1);
                ItemID id = new ItemID() { m_objFolderID = path };
                if (kind == "Folder")
                    eGetFolder?.Invoke(new Folder() { m_objFolderID = path, m_folderPath = path });
                else if (kind == "Mail" && (check.bChkAll || check.bCkhMail))
                    eGetMail?.Invoke(new Mail() { m_objMailID = id, m_strFolderPath = path });
                else if (kind == "Calendar" && (check.bChkAll || check.bCkhCalendar))
                    eventCalendarFound?.Invoke(new AppointmentItem() { Appointment_ID = id, FolderPath = path });
            }
            return true;
        }
    }
}
