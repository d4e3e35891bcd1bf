/*
 * Converts one source file into a .pst output and records counts in the batch report. ProcessFile
 * stores the file, production path and password, builds the reader and then the writer, and starts
 * the reader's scan. The reader raises an event per folder and item, and the handlers forward
 * folders and mail and calendar items to the writer. The writer's success and failure events feed
 * the instance counters that ProcessFile writes out once Scan returns. Every step catches and logs
 * its own exceptions, so a failure in one item or setup step leaves later steps to run or fail on
 * their own.
 */
using System;
using System.Linq;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader;
using System.IO;
using TORTEZA.NSFReader;
using TORTEZA.SysMessagingItems;
using TORTEZA.Reader.Reader2;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;
using PSTWriter;
using System.Runtime.CompilerServices;


namespace Scanner
{
    /// <summary>
    /// Holds the state for one file; Scanner makes a new instance per file, so fields never carry
    /// over between files.
    /// </summary>
    class ScannerProcess
    {
        private string _CLASS_NAME = " ScannerProcess ";
        /// <summary>
        /// Set by Reader; its events drive every export and folder call during Scan.
        /// </summary>
        private TORTEZA.Reader.Reader2.IReader2 _object_reader = null;
        /// <summary>
        /// Set by Writer and used by the reader handlers, so it must exist before Scan starts, or
        /// each export throws and is logged per item.
        /// </summary>
        private TORTEZA.Writer.IWriter _object_writer = null;
        /// <summary>
        /// Raised only in the writer's success callback for every item, whatever its type, so it
        /// can exceed Mail plus Calendar.
        /// </summary>
        private long _long_successCount = 0;
        private long _long_MailCount = 0;
        private long _long_CalendarCount = 0;
        /// <summary>
        /// Raised only in the writer's failure callback; items that throw before reaching the
        /// writer are logged but not counted here.
        /// </summary>
        private long _long_failedCount = 0;
        private string _file = null;
        /// <summary>
        /// With merge, the batch-wide output path used as given; without merge, InitProductionFile
        /// turns it into a folder plus the source name and .pst.
        /// </summary>
        private string _string_ProductionFile = null;
        private string _string_Password = string.Empty;
        /// <summary>
        /// Fixed by the constructor to a temp folder beside the executable and handed both to the
        /// reader as its destination and to each item's create parameters.
        /// </summary>
        private string _string_tempStorage;
        /// <summary>
        /// Report file path set by Scanner before ProcessFile; every banner and summary line is
        /// appended to it.
        /// </summary>
        public string _string_report { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessFile(string file, string ProductionFile, bool Merge, string password)
        {
            ScanParams objScanParams = null;
            try
            {
                // The start is recorded through the error logger with a time string in place of an
                // exception.
                Program._object_LogFile.LogError(_CLASS_NAME, " SCANNING STARTED  : " + file, DateTime.Now.ToString());
                _file = file;
                _string_ProductionFile = ProductionFile;
                _string_Password = password;
                // Must run before Writer, which reads _string_ProductionFile; for example,
                // 'D:\out' with source 'C:\x\box1.dat' becomes 'D:\out\box1.pst', while with merge
                // every file of the batch gets the same unchanged path.
                if (!Merge)
                    InitProductionFile();

                Console.WriteLine("\n\n\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\n\n");

                Console.WriteLine("-- Scanning Started : " + _file);
                Console.WriteLine("-- Production       : " + ProductionFile);
                Console.WriteLine("-- Time             : " + DateTime.Now.ToString());

                Console.WriteLine("\n\n-----------------------------------------------------------\n\n");

                System.IO.File.AppendAllLines(_string_report, new string[] 
                {        
                     "\"\n\n\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\n\n\"",
                     "-- Scanning Started : " + _file,
                     "-- Production       : " + ProductionFile,
                     "-- Time             : " + DateTime.Now.ToString(),
                     "\n\n-----------------------------------------------------------\n\n" });

                #region Reader

                // Reader and Writer log their own failures instead of throwing, so a failed setup
                // leaves _object_reader or _object_writer null and shows up later: a null reader
                // makes Scan throw into the catch below, and a null writer makes each export fail
                // separately.
                Reader();

                #endregion

                #region Writer

                Writer();

                #endregion

                // If GetScanParams fails, it returns null and Scan receives null. The resulting
                // exception is caught and logged below.
                objScanParams = GetScanParams();

                // Items reach the writer only through the handlers registered in Reader; the
                // summary below reads the counters after Scan has returned.
                _object_reader.Scan(objScanParams);

                // The same totals go to the report here and, on a single line, to the console
                // after it.
                System.IO.File.AppendAllLines(_string_report, new string[] 
                {        
                     "\n\n---------------------------------\n\n",
                     "-- Scanning done     : " + _file,
                     "-- Time              : " + DateTime.Now.ToString(),
                     string.Concat("-- Success           : " , _long_successCount),
                     string.Concat("Mail      : " , _long_MailCount),
                     string.Concat("Calendar  : " , _long_CalendarCount),
                     string.Concat("Failed    : " , _long_failedCount),
                     "\n\n\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\n\n"});              
                
                Console.WriteLine("\n\n---------------------------------\n\n");
                Console.WriteLine("-- Scanning done     : " + _file);
                Console.WriteLine("-- Time              : " + DateTime.Now.ToString());
                Console.WriteLine("-- Success           : " + _long_successCount + " | Mail      : " + _long_MailCount + " | Calendar  : " + _long_CalendarCount + " | Failed    : " + _long_failedCount);
                Console.WriteLine("\n\n\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\\n\n");
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " ProcessFile ", ex);
            }
        }

        /// <summary>
        /// Treats the production path as a folder and appends the source file's base name with
        /// .pst, so two sources with the same base name in different folders map to the same output
        /// path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitProductionFile()
        {
            try
            {
                _string_ProductionFile = _string_ProductionFile + "\\" + Path.GetFileNameWithoutExtension(_file) + ".pst";
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " InitProductionFile ", ex);
            }
        }

        /// <summary>
        /// Get All Params
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ScanParams GetScanParams()
        {
            ScanParams objScanParams = null;
            try
            {
                objScanParams = new ScanParams();
                objScanParams.m_objScanType = ScanType.REMOVABLE_MEDIA;

                // Asks for an exhaustive walk with no attachment exclusions, and system folders
                // are kept further down.
                objScanParams.m_objGetParams = new GetParams();
                objScanParams.m_objGetParams.AttachFilter = new AttachFilterOptions();
                objScanParams.m_objGetParams.AttachFilter.ExcludeAll = false;
                objScanParams.m_objGetParams.AttachFilter.ExcludeSpecific = false;
                objScanParams.m_objGetParams.AttachFilter.ExtToExclude = null;
                objScanParams.m_objGetParams.EnumMode = TORTEZA.MailExaminerCommon.Mode.EXHAUSTIVE;

                // Only mail and calendar are selected, matching the only two item handlers that
                // call ExportEntry.
                objScanParams.m_ObjScanObjectList = new CheckItemType();
                objScanParams.m_ObjScanObjectList.bChkAll = false;
                objScanParams.m_ObjScanObjectList.bCkhCalendar = true;
                objScanParams.m_ObjScanObjectList.bCkhContact = false;
                objScanParams.m_ObjScanObjectList.bCkhDistList = false;
                objScanParams.m_ObjScanObjectList.bCkhJournal = false;
                objScanParams.m_ObjScanObjectList.bCkhMail = true;
                objScanParams.m_ObjScanObjectList.bCkhNote = false;
                objScanParams.m_ObjScanObjectList.bCkhTask = false;

                objScanParams.m_bSkipSystemFolders = false;
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " GetScanParams ", ex);
            }
            return objScanParams;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reader()
        {
            NSFCreateParam objNSFCreateParams = null;
            NSFFactory nsffactory = null;
            try
            {
                // The reader gets the source file, the temp folder as its destination and the
                // password before the factory builds it.
                objNSFCreateParams = new NSFCreateParam()
                {
                    m_strSourcePath = _file,
                    m_strDestinationPath = _string_tempStorage,
                };
                objNSFCreateParams.DominoClientPassword = _string_Password;
                nsffactory = new NSFFactory();
                // Cleared first so that if CreateInstance throws, the field is null rather than
                // holding an older reader.
                _object_reader = null;
                _object_reader = nsffactory.CreateInstance(objNSFCreateParams, "{01B5D572-D8B6-4ae0-95A2-01AA812F54B4}");
                // Handlers are attached at creation, before ProcessFile calls Scan, so no event
                // raised during the scan is missed.
                RegisterEvents();
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " Reader ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Writer()
        {
            CreateWriterParams objWriterParams = null;
            PSTWriterFactory pstWriterFactory = null;
            string destination = null;
            try
            {
                objWriterParams = new CreateWriterParams();
                pstWriterFactory = new PSTWriterFactory();
                try
                {
                    // A set production path wins; otherwise the console is read for a folder and
                    // the source's base name with .pst is appended, which blocks the batch at each
                    // such file until input arrives.
                    if (!string.IsNullOrEmpty(_string_ProductionFile))
                    {
                        objWriterParams.p_strPath = _string_ProductionFile;
                    }
                    else
                    {
                        Console.WriteLine("-- Enter Destination location.");
                        destination = Console.ReadLine();

                        objWriterParams.p_strPath = destination + "\\" + Path.GetFileNameWithoutExtension(_file) + ".pst";
                    }
                }
                catch (Exception ex)
                {
                    Program._object_LogFile.LogError(_CLASS_NAME, " Writer ", ex);
                }

                // Reached only when the inner block left no path, such as when it threw before
                // assigning; the new GUID name is relative, so it resolves against the current
                // directory.
                if (string.IsNullOrEmpty(objWriterParams.p_strPath))
                {
                    objWriterParams.p_strPath = Guid.NewGuid().ToString() + ".pst";
                }

                objWriterParams.SizeLimit = 48318382080L;
                objWriterParams.objMode = TORTEZA.Writer.SysWriterCommon.Mode.BULK;
                // Writer events are hooked straight after creation so each success or failure
                // during Scan reaches the counters.
                _object_writer = pstWriterFactory.CreateInstance(objWriterParams);
                RegisterEvents_Writer();
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " Writer ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RegisterEvents_Writer()
        {
            try
            {
                _object_writer.OnExportSuccess += new ExportSuccess(_object_writer_OnExportSuccess);
                _object_writer.OnExportFailure += new ExportFailure(_object_writer_OnExportFailure);
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " RegisterEvents_Writer ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _object_writer_OnExportFailure(ItemInfo p_objItemInfo)
        {
            try
            {
                // Each failure report from the writer adds one, whatever the item's type.
                _long_failedCount++;
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " _object_writer_OnExportFailure ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void _object_writer_OnExportSuccess(ItemInfo p_objItemInfo)
        {
            try
            {
                // Mail and calendar have their own counters; any other type reported here falls
                // through the switch and counts only in the total.
                switch (p_objItemInfo.Type)
                {
                    case ItemType.NOTES_MAIL:
                        _long_MailCount++;
                        break;
                    case ItemType.NOTES_CALENDAR:
                        _long_CalendarCount++;
                        break;
                }
                _long_successCount++;
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " _object_writer_OnExportSuccess ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RegisterEvents()
        {
            try
            {
                // All ten reader events are subscribed; only the mail, calendar and folder
                // handlers have bodies, so contacts, tasks, journals, distribution lists, mailbox,
                // percentage and folder-completion events are received and dropped.
                _object_reader.eGetMail += new MailFound(Object_reader_eGetMail);
                _object_reader.eGetMailbox += new MailboxFound(Object_reader_eGetMailbox);
                _object_reader.eGetFolder += new FolderFound(Object_reader_eGetFolder);
                _object_reader.eventTaskFound += new TaskFound(Object_reader_eventTaskFound);
                _object_reader.eventJournalFound += new JournalFound(Object_reader_eventJournalFound);
                _object_reader.eventDistListFound += new DistributionListFound(Object_reader_eventDistListFound);
                _object_reader.eventContactFound += new ContactFound(Object_reader_eventContactFound);
                _object_reader.eventCalendarFound += new CalendarFound(Object_reader_eventCalendarFound);
                _object_reader.eGetPercentage += new UpdatePercentage(Object_reader_eGetPercentage);
                _object_reader.eFolderItemsCompletion += new FolderItemsCompletion(Object_reader_eFolderItemsCompletion);
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " RegisterEvents ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Object_reader_eFolderItemsCompletion(ClsFolderCompletion p_ClsFolderCompletion)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " Object_reader_eFolderItemsCompletion ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Object_reader_eGetPercentage(int p_iPercentage)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " Object_reader_eGetPercentage ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Object_reader_eventCalendarFound(AppointmentItem p_objAppointment)
        {
            Folder folderObject = null;
            try
            {
                // The type is set on the item before GetFolderObject, whose switch picks the
                // calendar cast from the passed type, and before export.
                p_objAppointment.m_objIPMClassType = IPMClassType.CALENDAR;
                folderObject = GetFolderObject(p_objAppointment, IPMClassType.CALENDAR);
                ExportEntry(folderObject, p_objAppointment);
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " Object_reader_eventCalendarFound ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Object_reader_eventContactFound(ContactItem p_objContact)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " Object_reader_eventContactFound ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Object_reader_eventDistListFound(DistListItem p_objDistList)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " Object_reader_eventDistListFound ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Object_reader_eventJournalFound(JournalItem p_objJournal)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " Object_reader_eventJournalFound ", ex);
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Object_reader_eventTaskFound(TaskItem p_objTask)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " Object_reader_eventTaskFound ", ex);
            }
        }

       [MethodImpl(MethodImplOptions.NoInlining)]
        private void Object_reader_eGetFolder(object p_obj)
        {
            try
            {
                // Each folder the reader reports goes straight to the writer; a non-Folder object
                // makes the cast throw, which is logged and the folder skipped.
                AddFolder((Folder)p_obj);
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " Object_reader_eGetFolder ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Object_reader_eGetMailbox(object p_obj)
        {
            try
            {
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " Object_reader_eGetMailbox ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Object_reader_eGetMail(object p_obj)
        {
            Folder folder = null;
            Mail msg = null;
            try
            {
                // A non-Mail object throws here and the item is logged and skipped; otherwise the
                // type is marked as mail before the folder is derived and the item exported.
                msg = (Mail)p_obj;

                msg.m_objIPMClassType = IPMClassType.MAIL;
                folder = GetFolderObject(msg, IPMClassType.MAIL);

                ExportEntry(folder, msg);
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " Object_reader_eGetMail ", ex);
            }
        }

        /// <summary>
        /// Builds a Folder carrying just the folder ID and path taken from the item's own ID,
        /// choosing the cast by classType; a type outside the switch, or any exception such as a
        /// failed cast, returns an empty Folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Folder GetFolderObject(GenericMessageItem p_objGenericMsgItem, IPMClassType classType)
        {
            Folder folder = null;
            try
            {
                folder = new Folder();
                switch (classType)
                {
                    case IPMClassType.MAIL:
                        folder.m_objFolderID = ((Mail)p_objGenericMsgItem).m_objMailID.m_objFolderID;
                        folder.m_folderPath = ((Mail)p_objGenericMsgItem).m_strFolderPath;
                        break;
                    case IPMClassType.CALENDAR:
                        folder.m_objFolderID = ((AppointmentItem)p_objGenericMsgItem).Appointment_ID.m_objFolderID;
                        folder.m_folderPath = ((AppointmentItem)p_objGenericMsgItem).FolderPath;
                        break;
                    case IPMClassType.OTHER:
                        folder.m_objFolderID = ((DocumentItem)p_objGenericMsgItem).Doc_ID.m_objFolderID;
                        folder.m_folderPath = ((DocumentItem)p_objGenericMsgItem).FolderPath;
                        break;
                    case IPMClassType.TASK:
                        folder.m_objFolderID = ((TaskItem)p_objGenericMsgItem).Task_ID.m_objFolderID;
                        folder.m_folderPath = ((TaskItem)p_objGenericMsgItem).FolderPath;
                        break;
                }
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " GetFolderObject ", ex);
            }
            return folder;
        }

        /// <summary>
        /// Wraps the item in fresh CreateParams, fills paths through SetCreateParams, and passes it
        /// with its folder to the writer; a writer exception is logged for this item only, so the
        /// scan continues with the next.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExportEntry(Folder folder, GenericMessageItem pObject_genericMessageItem)
        {
            CreateParams pObject_createParams = null;
            try
            {
                pObject_createParams = new CreateParams();
                pObject_createParams.objGenericMsgItem = pObject_genericMessageItem;
                SetCreateParams(ref pObject_createParams);
                _object_writer.AddItem(folder, pObject_createParams);
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " ExportEntry ", ex);
            }
        }

        /// <summary>
        /// Failures are logged per folder, and items exported later into that folder still go to
        /// AddItem.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddFolder(Folder pobject_folder)
        {
            try
            {
                _object_writer.AddFolder(pobject_folder);
            }
            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " AddFolder ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCreateParams(ref CreateParams p_objCreateParams)
        {
            try
            {
                // The destination path is set empty, so only the Folder argument passed with
                // AddItem carries a location from this class.
                p_objCreateParams.DestinationFolderPath = "";
                // The same temp folder the reader was given.
                p_objCreateParams.TempStorageFolderPath = _string_tempStorage;
            }

            catch (Exception ex)
            {
                Program._object_LogFile.LogError(_CLASS_NAME, " ExportEntry ", ex);
            }
        }

        /// <summary>
        /// Sets the temp folder path beside the executable before any other member runs; the folder
        /// itself is not created here.
        /// </summary>
        public ScannerProcess()
        {
            _string_tempStorage = Path.GetDirectoryName
                (System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\temp";
        }
    }
}
