/*
 * Wraps a native Word document handle from libWord. Open and Create are the only ways to get a
 * Document, and the public members pass the held instance to a matching WordDocument_ entry point.
 * Strings cross the boundary as UTF-8 pointers, mostly produced by Utils.StringToUtf8IntPtr inside
 * a callback, and come back through Utils.IntPtrToStringUTF8 together with a native error code.
 * Returned native pointers are wrapped in item classes such as Bookmark, Header or TableStyle,
 * with a zero pointer mapped to null or to a skipped array element. Native arrays are read element
 * by element and then released with Utils.Word_UnRefObject.
 */
using System.Runtime.InteropServices;
using System.Text;
using Objo.Runtime.Abstractions;

namespace Valsatia.Word
{
    [ObjoExport]
    public sealed class Document : Container
    {
        #region DLL Imports

        /// <summary>
        /// Every entry point below lives in libWord and uses Cdecl. Each nint is either a native
        /// object handle or a pointer to a NUL-terminated UTF-8 string. Where a function takes ref
        /// int error, the calling code treats a nonzero value left there as failure and turns it
        /// into text with Utils.Word_GetErrorDescription.
        /// </summary>
        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_GetBookmarks(nint instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocument_RemoveBookmark(nint instance, nint bookmarkInstance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocument_AppendPageBreak(nint instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_Create(nint nativePath, ref int error);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_AddNewParagraphStyle(nint instance, nint id, nint name, nint basedOnInstance, ref int error);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_OpenDocument(nint nativePath, ref int error);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocument_Save(nint instance);
        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocument_SaveAs(nint instance, nint nativePath);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocument_SetCreator(nint instance, nint value);
        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_GetCreator(nint instance, ref int error);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocument_SetDescription(nint instance, nint value);
        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_GetDescription(nint instance, ref int error);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocument_ApplyFieldData(nint instance, nint fieldName, nint data);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_GetLastModifiedBy(nint instance, ref int error);
        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocument_SetLastModifiedBy(nint instance, nint value);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_GetSubject(nint instance, ref int error);
        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocument_SetSubject(nint instance, nint value);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_GetHeader(nint instance, Int64 headerType, byte createIfNotExists);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_GetFooter(nint instance, Int64 footerType, byte createIfNotExists);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_GetDefaultSection(nint instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_CreateListIndent(nint instance, byte bullets);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocument_AppendSectionBreak(nint instance, Int64 type);

        /// <summary>
        /// The byte result is a validity flag: the getters below treat 0 as no stored date and
        /// ignore the out values. gmtOffsetSeconds carries the UTC offset stored beside the date.
        /// </summary>
        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern byte WordDocument_GetCreatedDate(nint instance, ref Int16 year, ref byte month, ref byte day, ref byte hour, ref byte minute, ref byte second,
                                                       ref int gmtOffsetSeconds);
        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocument_SetCreatedDate(nint instance, Int16 year, byte month, byte day, byte hour, byte minute, byte second,
                                                       int gmtOffsetSeconds);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_AddNewTableStyle(nint instance, nint id, nint name, nint basedOnInstance, ref int error);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_DocumentDefaults(nint instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_GetKeywords(nint instance, ref int error);
        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocument_SetKeywords(nint instance, nint value);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern byte WordDocument_GetModifiedDate(nint instance, ref Int16 year, ref byte month, ref byte day, ref byte hour, ref byte minute, ref byte second,
                                                        ref int gmtOffsetSeconds);
        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocument_SetModifiedDate(nint instance, Int16 year, byte month, byte day, byte hour, byte minute, byte second,
                                                        int gmtOffsetSeconds);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_GetTitle(nint instance, ref int error);
        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern void WordDocument_SetTitle(nint instance, nint value);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_AddNewCharacterStyle(nint instance, nint id, nint name, nint basedOnInstance, ref int error);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_GetCharacterStyles(nint instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_GetParagraphStyles(nint instance);

        [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
        static extern nint WordDocument_GetTableStyles(nint instance, byte ensureBaseStyleExists);
        #endregion

        /// <summary>
        /// Private, so only Open and Create produce a Document. The native handle goes to the
        /// Container base, and the inherited instance field is what every member passes to libWord.
        /// </summary>
        Document(nint instance) : base(instance)
        {
        }

        /// <summary>
        /// The path is checked in a fixed order so each failure has its own message: empty first,
        /// then a directory at that path, then a missing file. Only a path naming an existing file
        /// reaches libWord.
        /// </summary>
        public static Document Open(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new WordException("Parameter path may not be empty");
            }

            if (Directory.Exists(path))
            {
                throw new WordException("Path points to a directory, not a file");
            }

            if (! File.Exists(path))
            {
                throw new WordException("File does not exist");
            }

            Document? document = null;

            // No document exists yet, so nint.Zero stands in as the instance. The callback gets
            // the UTF-8 path and stores its result in the captured document, which is why that
            // variable is declared nullable outside the lambda.
            Utils.StringToUtf8IntPtr(nint.Zero, path, (instance, nativePath) => {
                var error = 0;
                var documentInstancePtr = WordDocument_OpenDocument(nativePath, ref error);
                // Failure is recognised only when the pointer is zero and an error code was set.
                // The code becomes a message via Utils.Word_GetErrorDescription, and the message
                // is empty when the description pointer is zero.
                if (documentInstancePtr == nint.Zero && error != 0)
                {
                    throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
                }
                document = new Document(documentInstancePtr);
            });

            return document!;
        }

        public static Document Create(string path)
        {
            //
            // If file exists, throw an error, since the user specified file creation.
            //
            if (string.IsNullOrEmpty(path))
            {
                throw new WordException("Parameter path may not be empty");
            }

            // An existing file and an existing directory both block creation, so libWord is only
            // called for a path with nothing at it.
            if (File.Exists(path) || Directory.Exists(path))
            {
                throw new WordException("File already exist");
            }

            var error = 0;

            //
            // We cannot use Utils.StringToUtf8IntPtr here, because the call through LibWord into
            // 'word_createdoc' will fail, because of a crash being triggered within resulting Exception
            // class within dotnet, after having returned to our application
            //
            var bytes       = Encoding.UTF8.GetBytes(path + "\0");
            // The buffer size comes from the encoded bytes, not the string length, and includes
            // the appended NUL. For example "a.docx" gives 6 bytes plus 1, so 7 in all. Each
            // non-ASCII character adds more than one byte.
            var nativePath  = Marshal.AllocHGlobal(bytes.Length);
            // The finally block frees the unmanaged copy of the path whether WordDocument_Create
            // returns normally or the error check throws.
            try
            {
                Marshal.Copy(bytes, 0, nativePath, bytes.Length);

                var docInstancePtr = WordDocument_Create(nativePath, ref error);
                if (docInstancePtr == nint.Zero && error != 0)
                {
                    throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
                }

                return new Document(docInstancePtr);
            }
            finally
            {
                Marshal.FreeHGlobal(nativePath);
            }
        }

        /// <summary>
        /// The getter lets the native call fill error, then hands both the string pointer and the
        /// code to Utils.IntPtrToStringUTF8. The setter passes WordDocument_SetCreator itself as
        /// the callback, so that function receives the instance and the UTF-8 value.
        /// LastModifiedBy, Subject, Title, Keywords and Description repeat this pattern with their
        /// own entry points.
        /// </summary>
        public string Creator
        {
            get
            {
                var error = 0;
                return Utils.IntPtrToStringUTF8(WordDocument_GetCreator(instance, ref error), error);
            }
            set
            {
                Utils.StringToUtf8IntPtr(instance, value, WordDocument_SetCreator);
            }
        }

        public string LastModifiedBy
        {
            get
            {
                var error = 0;
                return Utils.IntPtrToStringUTF8(WordDocument_GetLastModifiedBy(instance, ref error), error);
            }
            set
            {
                Utils.StringToUtf8IntPtr(instance, value, WordDocument_SetLastModifiedBy);
            }
        }

        public string Subject
        {
            get
            {
                var error = 0;
                return Utils.IntPtrToStringUTF8(WordDocument_GetSubject(instance, ref error), error);
            }
            set
            {
                Utils.StringToUtf8IntPtr(instance, value, WordDocument_SetSubject);
            }
        }

        public string Title
        {
            get
            {
                var error = 0;
                return Utils.IntPtrToStringUTF8(WordDocument_GetTitle(instance, ref error), error);
            }
            set
            {
                Utils.StringToUtf8IntPtr(instance, value, WordDocument_SetTitle);
            }
        }

        public string Keywords
        {
            get
            {
                var error = 0;
                return Utils.IntPtrToStringUTF8(WordDocument_GetKeywords(instance, ref error), error);
            }
            set
            {
                Utils.StringToUtf8IntPtr(instance, value, WordDocument_SetKeywords);
            }
        }

        public string Description
        {
            get
            {
                var error = 0;
                return Utils.IntPtrToStringUTF8(WordDocument_GetDescription(instance, ref error), error);
            }
            set
            {
                Utils.StringToUtf8IntPtr(instance, value, WordDocument_SetDescription);
            }
        }

        /// <summary>
        /// The conversions are nested so the native call runs inside both callbacks and receives
        /// the field-name pointer and the data pointer together.
        /// </summary>
        public void ApplyFieldData(string fieldName, string data)
        {
            Utils.StringToUtf8IntPtr(instance, fieldName, (instance, nativeFieldName) => {
                    Utils.StringToUtf8IntPtr(instance, data, (instance, nativeData) => {
                         WordDocument_ApplyFieldData(instance, nativeFieldName, nativeData);
                    });

            });
        }

        /// <summary>
        /// Takes no path and, unlike SaveAs, does no checks on the managed side.
        /// </summary>
        public void Save()
        {
            WordDocument_Save(instance);
        }

        /// <summary>
        /// Rejects null, empty and whitespace-only paths, and any path where a file or directory
        /// already exists. Only then does the path go to libWord as a UTF-8 pointer.
        /// </summary>
        public void SaveAs(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new WordException("Path may not be empty");
            }

            if (File.Exists(path) || Directory.Exists(path))
            {
                throw new WordException("File already exists");
            }

            Utils.StringToUtf8IntPtr(instance, path, (instance, nativePath) => {
                WordDocument_SaveAs(instance, nativePath);
            });
        }

        public void AppendPageBreak()
        {
            WordDocument_AppendPageBreak(instance);
        }

        /// <summary>
        /// A null bookmark is ignored without an error. Otherwise the bookmark's native handle goes
        /// to libWord together with the document's handle.
        /// </summary>
        public void RemoveBookmark(Bookmark? bookmark)
        {
            if (bookmark != null)
            {
                WordDocument_RemoveBookmark(instance, bookmark.instance);
            }
        }

        /// <summary>
        /// Returns an empty array, never null, when libWord returns no array. Zero element pointers
        /// are skipped, so the result can be shorter than the native count. For example, with a
        /// count of 3 and element 1 zero, the array holds two bookmarks.
        /// </summary>
        public Bookmark[] GetBookmarks()
        {
            var wordArray = WordDocument_GetBookmarks(instance);
            var list = new List<Bookmark>();

            if (wordArray != nint.Zero) {
                long count = Utils.WordArrayCount(wordArray);
                for (int i=0;i<count;i++) {
                    IntPtr elementAt = Utils.WordArrayElementAt(wordArray, i);
                    if (elementAt != nint.Zero) {
                        list.Add(new Bookmark(elementAt));
                    }
                }
                // The native array handle is released only after every element has been read and
                // wrapped in its Bookmark.
                Utils.Word_UnRefObject(wordArray);
            }

            return list.ToArray();
        }

        public Header? Header(HeaderFooterTypes type, bool createIfNotExists)
        {
            // The enum is cast to int and widened to the Int64 parameter, and createIfNotExists
            // becomes a 1 or 0 byte. A zero pointer from libWord yields null rather than an empty
            // Header.
            var hdrPtr = WordDocument_GetHeader(instance, (int)type, (byte)(createIfNotExists ? 1 : 0));
            if (hdrPtr != nint.Zero)
            {
                return new Header(hdrPtr);
            }
            return null;
        }

        public Footer? Footer(HeaderFooterTypes type, bool createIfNotExists)
        {
            // Uses the same mapping as Header: the enum is widened to Int64, the flag becomes 1 or
            // 0, and a zero pointer yields null.
            var ftrPtr = WordDocument_GetFooter(instance, (int)type, (byte)(createIfNotExists ? 1 : 0));
            if (ftrPtr != nint.Zero)
            {
                return new Footer(ftrPtr);
            }
            return null;
        }

        /// <summary>
        /// Each read asks libWord again and wraps the result in a new StylePart. A zero pointer
        /// gives null.
        /// </summary>
        public StylePart? DocumentDefaults
        {
            get
            {
                var defaultsPtr = WordDocument_DocumentDefaults(instance);
                if (defaultsPtr != nint.Zero)
                {
                    return new StylePart(defaultsPtr);
                }

                return null;
            }
        }

        /// <summary>
        /// A zero pointer yields null. The null-forgiving operator lets that through the
        /// non-nullable Section type, so callers can still receive null here.
        /// </summary>
        public Section DefaultSection
        {
            get
            {
                var sectionPtr = WordDocument_GetDefaultSection(instance);
                if (sectionPtr != nint.Zero)
                {
                    return new Section(sectionPtr);
                }

                return null!;
            }
        }

        /// <summary>
        /// bullets travels as a 1 or 0 byte, and a zero pointer from libWord becomes null.
        /// </summary>
        public ListIndent? CreateListIndent(bool bullets)
        {
            var listIndentPtr = WordDocument_CreateListIndent(instance, (byte)(bullets ? 1 : 0));
            if (listIndentPtr != nint.Zero)
            {
                return new ListIndent(listIndentPtr);
            }

            return null;
        }

        /// <summary>
        /// The enum travels as its numeric value widened to Int64.
        /// </summary>
        public void AppendSectionBreak(SectionBreakTypes type)
        {
            WordDocument_AppendSectionBreak(instance, (long)type);
        }

        public DateTime CreatedDate
        {
            get
            {
                Int16 year = 0;
                byte month = 0;
                byte day = 0;
                byte hour = 0;
                byte minute = 0;
                byte second = 0;
                int gmt = 0;
                // The offset written into gmt is ignored here, because CreatedDateSecondsFromUTC
                // reports it separately. A zero flag gives DateTime.MinValue. If the flag is set
                // but a field is out of range, such as month 0, the DateTime constructor throws
                // ArgumentOutOfRangeException.
                var valid = WordDocument_GetCreatedDate(instance, ref year, ref month, ref day, ref hour, ref minute, ref second, ref gmt);
                if (valid == 0)
                {
                    return DateTime.MinValue;
                }

                return new DateTime(year, month, day, hour, minute, second);
            }
            set
            {
                // Only whole seconds are sent, so milliseconds are dropped. The offset comes from
                // reading CreatedDateSecondsFromUTC first, so a stored offset of, say, 3600 stays
                // 3600 after a new date is assigned. With no valid stored date, that read returns
                // 0, so 0 is written.
                WordDocument_SetCreatedDate(instance, (Int16)value.Year, (byte)value.Month, (byte)value.Day, (byte)value.Hour, (byte)value.Minute, (byte)value.Second, (int)CreatedDateSecondsFromUTC);
            }
        }

        public Int64 CreatedDateSecondsFromUTC
        {
            get
            {
                Int16 year = 0;
                byte month = 0;
                byte day = 0;
                byte hour = 0;
                byte minute = 0;
                byte second = 0;
                int gmt = 0;
                // Reads the same native date as CreatedDate but keeps only the offset, returning 0
                // when no valid date is stored.
                var valid = WordDocument_GetCreatedDate(instance, ref year, ref month, ref day, ref hour, ref minute, ref second, ref gmt);
                if (valid == 0)
                {
                    return 0;
                }

                return gmt;
            }
            set
            {
                // The setter rewrites the whole date with the new offset. It reads CreatedDate
                // first, so when no date is stored, DateTime.MinValue is written back: year 1,
                // January 1, 00:00:00. In the default unchecked context, the (int) cast keeps only
                // the low 32 bits of value.
                var created = CreatedDate;
                WordDocument_SetCreatedDate(instance, (Int16)created.Year, (byte)created.Month, (byte)created.Day, (byte)created.Hour, (byte)created.Minute, (byte)created.Second, (int)value);
            }
        }

        /// <summary>
        /// Follows the same scheme as CreatedDate and CreatedDateSecondsFromUTC, using the
        /// modified-date entry points.
        /// </summary>
        public DateTime ModifiedDate
        {
            get
            {
                Int16 year = 0;
                byte month = 0;
                byte day = 0;
                byte hour = 0;
                byte minute = 0;
                byte second = 0;
                int gmt = 0;
                var valid = WordDocument_GetModifiedDate(instance, ref year, ref month, ref day, ref hour, ref minute, ref second, ref gmt);
                if (valid == 0)
                {
                    return DateTime.MinValue;
                }

                return new DateTime(year, month, day, hour, minute, second);
            }
            set
            {
                WordDocument_SetModifiedDate(instance, (Int16)value.Year, (byte)value.Month, (byte)value.Day, (byte)value.Hour, (byte)value.Minute, (byte)value.Second, (int)ModifiedDateSecondsFromUTC);
            }
        }

        public Int64 ModifiedDateSecondsFromUTC
        {
            get
            {
                Int16 year = 0;
                byte month = 0;
                byte day = 0;
                byte hour = 0;
                byte minute = 0;
                byte second = 0;
                int gmt = 0;
                var valid = WordDocument_GetModifiedDate(instance, ref year, ref month, ref day, ref hour, ref minute, ref second, ref gmt);
                if (valid == 0)
                {
                    return 0;
                }

                return gmt;
            }
            set
            {
                var modified = ModifiedDate;
                WordDocument_SetModifiedDate(instance, (Int16)modified.Year, (byte)modified.Month, (byte)modified.Day, (byte)modified.Hour, (byte)modified.Minute, (byte)modified.Second, (int)value);
            }
        }

        /// <summary>
        /// id and name are converted in nested callbacks, and basedOn's handle is passed, or zero
        /// when basedOn is null. Any nonzero error throws WordException from inside the callbacks
        /// even if a pointer came back; Open, by contrast, also requires a zero pointer. A zero
        /// pointer with no error leaves the result null. AddNewCharacterStyle and
        /// AddNewParagraphStyle follow the same steps with their own style types.
        /// </summary>
        public TableStyle? AddNewTableStyle(string id, string name, TableStyle? basedOn)
        {
            var error = 0;
            // The inner lambda captures error and passes it by ref, so the check after the native
            // call sees the code that call wrote.
            var basedOnPtr = basedOn == null ? nint.Zero : basedOn.instance;
            
            TableStyle? returnValue = null;

            Utils.StringToUtf8IntPtr(instance, id, (instance, nativeId) => {
                Utils.StringToUtf8IntPtr(instance, name, (instance, nativeName) => {
                    var nativePtr = WordDocument_AddNewTableStyle(instance, nativeId, nativeName, basedOnPtr, ref error);
                    if (error != 0) {
                        throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
                    }

                    if (nativePtr != nint.Zero) {
                        returnValue = new TableStyle(nativePtr);
                    }
                });
            });

            return returnValue;
        }

        public CharacterStyle? AddNewCharacterStyle(string id, string name, CharacterStyle? basedOn)
        {
            var error = 0;
            var basedOnPtr = basedOn == null ? nint.Zero : basedOn.instance;
            
            CharacterStyle? returnValue = null;

            Utils.StringToUtf8IntPtr(instance, id, (instance, nativeId) => {
                Utils.StringToUtf8IntPtr(instance, name, (instance, nativeName) => {
                    var nativePtr = WordDocument_AddNewCharacterStyle(instance, nativeId, nativeName, basedOnPtr, ref error);
                    if (error != 0) {
                        throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
                    }

                    if (nativePtr != nint.Zero) {
                        returnValue = new CharacterStyle(nativePtr);
                    }
                });
            });

            return returnValue;
        }

        public ParagraphStyle? AddNewParagraphStyle(string id, string name, ParagraphStyle? basedOn)
        {
            var error = 0;
            var basedOnPtr = basedOn == null ? nint.Zero : basedOn.instance;
            
            ParagraphStyle? returnValue = null;

            Utils.StringToUtf8IntPtr(instance, id, (instance, nativeId) => {
                Utils.StringToUtf8IntPtr(instance, name, (instance, nativeName) => {
                    var nativePtr = WordDocument_AddNewParagraphStyle(instance, nativeId, nativeName, basedOnPtr, ref error);
                    if (error != 0) {
                        throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
                    }

                    if (nativePtr != nint.Zero) {
                        returnValue = new ParagraphStyle(nativePtr);
                    }
                });
            });
            return returnValue;
        }

        /// <summary>
        /// Each read builds a new array from a fresh native list, following the GetBookmarks steps:
        /// empty when libWord returns no list, zero elements skipped, and the list handle released
        /// afterwards.
        /// </summary>
        public CharacterStyle[] CharacterStyles
        {
            get
            {
                var array = WordDocument_GetCharacterStyles(instance);
                var list = new List<CharacterStyle>();
                
                if (array != nint.Zero) {
                    long count = Utils.WordArrayCount(array);
                    for (int i=0;i<count;i++) {
                        IntPtr elementAt = Utils.WordArrayElementAt(array, i);
                        if (elementAt != nint.Zero) {
                            list.Add(new CharacterStyle(elementAt));
                        }
                    }
                    Utils.Word_UnRefObject(array);
                }

                return list.ToArray();
            }
        }

        /// <summary>
        /// Same steps as CharacterStyles, applied to paragraph styles.
        /// </summary>
        public ParagraphStyle[] ParagraphStyles
        {
            get
            {
                var array = WordDocument_GetParagraphStyles(instance);
                var list = new List<ParagraphStyle>();

                if (array != nint.Zero) {
                    long count = Utils.WordArrayCount(array);
                    for (int i=0;i<count;i++) {
                        IntPtr elementAt = Utils.WordArrayElementAt(array, i);
                        if (elementAt != nint.Zero) {
                            list.Add(new ParagraphStyle(elementAt));
                        }
                    }
                    Utils.Word_UnRefObject(array);
                }

                return list.ToArray();
            }
        }

        /// <summary>
        /// ensureBaseStyleExists goes to libWord as a 1 or 0 byte, and the returned list is then
        /// read the same way as in CharacterStyles.
        /// </summary>
        public TableStyle[] TableStyles(bool ensureBaseStyleExists)
        {
            var array = WordDocument_GetTableStyles(instance, (byte)(ensureBaseStyleExists ? 1 : 0));
            var list = new List<TableStyle>();

            if (array != nint.Zero) {
                long count = Utils.WordArrayCount(array);
                for (int i=0;i<count;i++) {
                    IntPtr elementAt = Utils.WordArrayElementAt(array, i);
                    if (elementAt != nint.Zero) {
                        list.Add(new TableStyle(elementAt));
                    }
                }
                Utils.Word_UnRefObject(array);
            }

            return list.ToArray();
        }
    }
}
