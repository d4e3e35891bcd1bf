// Stand-in for the closed PST writer library. The "PST" it writes is a text file in the reader
// stand-in's line form, so it can be read back as a source. See README.md.
using System.Collections.Generic;
using System.IO;
using System.Text;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer.SysWriterCommon;

namespace TORTEZA.Writer.SysWriterCommon
{
    public enum Mode { BULK }

    public enum ItemType { NOTES_MAIL, NOTES_CALENDAR }

    public class ItemInfo
    {
        public ItemType Type;
    }

    public delegate void ExportSuccess(ItemInfo p_objItemInfo);
    public delegate void ExportFailure(ItemInfo p_objItemInfo);

    public class CreateWriterParams
    {
        public string p_strPath;
        public long SizeLimit;
        public Mode objMode;
    }

    public class CreateParams
    {
        public GenericMessageItem objGenericMsgItem;
        public string DestinationFolderPath;
        public string TempStorageFolderPath;
    }
}

namespace TORTEZA.Writer
{
    public interface IWriter
    {
        event ExportSuccess OnExportSuccess;
        event ExportFailure OnExportFailure;

        void AddFolder(Folder p_objFolder);
        void AddItem(Folder p_objFolder, CreateParams p_objCreateParams);
    }
}

namespace PSTWriter
{
    using TORTEZA.Writer;

    public class PSTWriterFactory
    {
        public IWriter CreateInstance(CreateWriterParams p_objParams)
        {
            return new FileWriter(p_objParams);
        }
    }

    internal class FileWriter : IWriter
    {
        private readonly FileStream _stream;
        private readonly long _long_sizeLimit;
        private readonly HashSet<object> _folders = new HashSet<object>();

        public event ExportSuccess OnExportSuccess;
        public event ExportFailure OnExportFailure;

        /// <summary>
        /// Creates the file when it is missing and keeps what is there; throws when it can't. The
        /// file stays open for appending, shared, since the project never closes a writer.
        /// </summary>
        public FileWriter(CreateWriterParams p_objParams)
        {
            _stream = new FileStream(p_objParams.p_strPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            _long_sizeLimit = p_objParams.SizeLimit;
        }

        public void AddFolder(Folder p_objFolder)
        {
            _folders.Add(p_objFolder.m_objFolderID);
            WriteLine("Folder," + p_objFolder.m_folderPath);
        }

        /// <summary>
        /// Files the item when its folder was added on this writer and the file is below the size
        /// limit, then reports it as exported; otherwise reports it as failed.
        /// </summary>
        public void AddItem(Folder p_objFolder, CreateParams p_objCreateParams)
        {
            bool calendar = p_objCreateParams.objGenericMsgItem.m_objIPMClassType == IPMClassType.CALENDAR;
            ItemInfo info = new ItemInfo() { Type = calendar ? ItemType.NOTES_CALENDAR : ItemType.NOTES_MAIL };
            if (_folders.Contains(p_objFolder.m_objFolderID) && _stream.Length < _long_sizeLimit)
            {
                WriteLine((calendar ? "Calendar," : "Mail,") + p_objFolder.m_folderPath);
                OnExportSuccess?.Invoke(info);
            }
            else
                OnExportFailure?.Invoke(info);
        }

        /// <summary>
        /// Each line reaches the file at once.
        /// </summary>
        private void WriteLine(string line)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(line + "\n");
            _stream.Write(bytes, 0, bytes.Length);
            _stream.Flush();
        }
    }
}
