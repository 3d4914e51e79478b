// Stand-in for OutlookDataObject, the outside helper that saves the items dragged from Outlook (not served;
// the caller catches its absence). Written from its caller: it reads the shell's virtual-file drop formats
// (FileGroupDescriptorW/FileGroupDescriptor for the names, FileContents for each item's data, as a stream
// or a global memory block) and writes each item to a file in a new folder under the temp folder.
// Built into the OBVATO assembly (see stubs/OBVATO).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace OBVATO.Utilities.Helpers
{
    public class OutlookDataObject
    {
        private const int c_DescriptorHeaderSize = 72;
        private const int c_MaxPath = 260;

        private readonly System.Windows.IDataObject m_Data;

        public OutlookDataObject(System.Windows.IDataObject data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            m_Data = data;
        }

        /// <summary>
        /// Saves every dropped item to the temp folder: Item1 = the item's file name, Item2 = the path it was saved to.
        /// </summary>
        public IEnumerable<Tuple<string, string>> PasteToTempPath()
        {
            var result = new List<Tuple<string, string>>();
            string[] names = GetFileNames();
            if (names.Length == 0)
                return result;

            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            for (int i = 0; i < names.Length; i++)
            {
                string name = CleanFileName(names[i], i);
                string path = Path.Combine(folder, name);
                using (FileStream file = File.Create(path))
                    CopyContents(i, file);
                result.Add(Tuple.Create(name, path));
            }
            return result;
        }

        private string[] GetFileNames()
        {
            bool unicode = m_Data.GetDataPresent("FileGroupDescriptorW");
            var stream = m_Data.GetData(unicode ? "FileGroupDescriptorW" : "FileGroupDescriptor") as Stream;
            if (stream == null)
                return new string[0];

            byte[] bytes;
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                bytes = memory.ToArray();
            }
            if (bytes.Length < 4)
                return new string[0];

            int nameSize = unicode ? c_MaxPath * 2 : c_MaxPath;
            int descriptorSize = c_DescriptorHeaderSize + nameSize;
            int count = BitConverter.ToInt32(bytes, 0);
            var names = new List<string>();
            for (int i = 0; i < count && 4 + (i + 1) * descriptorSize <= bytes.Length; i++)
            {
                int offset = 4 + i * descriptorSize + c_DescriptorHeaderSize;
                string name = unicode ? Encoding.Unicode.GetString(bytes, offset, nameSize) : Encoding.Default.GetString(bytes, offset, nameSize);
                int end = name.IndexOf('\0');
                names.Add(end >= 0 ? name.Substring(0, end) : name);
            }
            return names.ToArray();
        }

        private static string CleanFileName(string name, int index)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return string.IsNullOrWhiteSpace(name) ? "item" + index : name;
        }

        private void CopyContents(int index, Stream destination)
        {
            var comData = m_Data as ComTypes.IDataObject;
            if (comData == null)
                throw new NotSupportedException("The dropped data gives no access to the contents of its items.");

            var format = new ComTypes.FORMATETC
            {
                cfFormat = (short)System.Windows.DataFormats.GetDataFormat("FileContents").Id,
                dwAspect = ComTypes.DVASPECT.DVASPECT_CONTENT,
                lindex = index,
                ptd = IntPtr.Zero,
                tymed = ComTypes.TYMED.TYMED_ISTREAM | ComTypes.TYMED.TYMED_HGLOBAL,
            };
            ComTypes.STGMEDIUM medium;
            comData.GetData(ref format, out medium);
            try
            {
                if (medium.tymed == ComTypes.TYMED.TYMED_ISTREAM)
                    CopyStream((ComTypes.IStream)Marshal.GetObjectForIUnknown(medium.unionmember), destination);
                else if (medium.tymed == ComTypes.TYMED.TYMED_HGLOBAL)
                    CopyGlobal(medium.unionmember, destination);
                else
                    throw new NotSupportedException("The item's contents come in an unsupported medium: " + medium.tymed);
            }
            finally
            {
                ReleaseStgMedium(ref medium);
            }
        }

        private static void CopyStream(ComTypes.IStream source, Stream destination)
        {
            var buffer = new byte[81920];
            IntPtr read = Marshal.AllocHGlobal(sizeof(int));
            try
            {
                while (true)
                {
                    source.Read(buffer, buffer.Length, read);
                    int count = Marshal.ReadInt32(read);
                    if (count <= 0)
                        break;
                    destination.Write(buffer, 0, count);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(read);
            }
        }

        private static void CopyGlobal(IntPtr global, Stream destination)
        {
            int size = (int)GlobalSize(global).ToUInt64();
            IntPtr pointer = GlobalLock(global);
            try
            {
                var bytes = new byte[size];
                Marshal.Copy(pointer, bytes, 0, size);
                destination.Write(bytes, 0, size);
            }
            finally
            {
                GlobalUnlock(global);
            }
        }

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        private static extern UIntPtr GlobalSize(IntPtr hMem);

        [DllImport("ole32.dll")]
        private static extern void ReleaseStgMedium(ref ComTypes.STGMEDIUM pmedium);
    }
}
