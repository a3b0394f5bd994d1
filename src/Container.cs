/*
 * Base wrapper over a native container handle that lists and appends document items: paragraphs
 * from text or picture bytes, and tables. Counts and index lookups go straight to native calls.
 * Every append passes an error code by reference and throws a WordException with the native
 * description on failure. String arguments are converted through Utils.StringToUtf8IntPtr, whose
 * callback receives the handle and converted pointer. Each native pointer returned is wrapped in a
 * new Paragraph or Table object. The handle is unreferenced once, via Dispose or the finalizer.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System;

namespace Valsatia.Word;

[Objo.Runtime.Abstractions.ObjoExportAttribute]
public abstract class Container : IDisposable
{
    #region Native functions
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    extern static void WordContainer_RemoveItem(IntPtr container, IntPtr item);
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    extern static IntPtr WordContainer_AppendTable(IntPtr container, long columnCount, long rowCount, ref int error);
    
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    extern static IntPtr WordContainer_TableAt(IntPtr container, long index);
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    extern static IntPtr WordContainer_AppendParagraph(IntPtr container, IntPtr value, ref int error);
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    extern static IntPtr WordContainer_AppendParagraphWithPicture(IntPtr container, IntPtr imageBuffer, long imageBufferLength, long mediaType, IntPtr originalFileName, long width, long height, ref int error);
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    extern static IntPtr WordContainer_ParagraphAt(IntPtr container, long index);
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    extern static long WordContainer_ItemCount(IntPtr container);
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    extern static long WordContainer_ParagraphCount(IntPtr container);
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    extern static long WordContainer_TableCount(IntPtr container);

    
    /// <summary>
    /// Besides the item pointer, this call reports the item's kind through classType, which Item
    /// uses to pick the wrapper type.
    /// </summary>
    [DllImport("libWord", CallingConvention = CallingConvention.Cdecl)]
    extern static IntPtr WordContainer_ItemAt(IntPtr container, long index, ref long classType);
    #endregion

    /// <summary>
    /// Shared by every native call in this class and zeroed by Release once unreferenced.
    /// </summary>
    internal IntPtr instance = IntPtr.Zero;
    internal Container(IntPtr instance)
    {
        this.instance = instance;
    }
    ~Container() { Release(); }
    public void Dispose() { Release(); GC.SuppressFinalize(this); }
    /// <summary>
    /// Zeroing after the unref makes repeated Dispose or a later finalizer run a no-op.
    /// </summary>
    private void Release() {
        if(this.instance != IntPtr.Zero)
        {
            Utils.Word_UnRefObject(this.instance);
            this.instance = IntPtr.Zero;
        }
    }

    public long ItemCount => WordContainer_ItemCount(this.instance);
    public long ParagraphCount => WordContainer_ParagraphCount(this.instance);
    public long TableCount => WordContainer_TableCount(this.instance);

    public Paragraph? Paragraph(long index)
    {
        var ptr = WordContainer_ParagraphAt(this.instance, index);
        // A zero pointer from the native lookup is mapped to null rather than wrapped.
        if (ptr == IntPtr.Zero)
        {
            return null;
        }
        
        return new Paragraph(ptr);
    }
    public Paragraph AppendParagraph(string value) {
        int error = 0;
        Paragraph? pg = null;
        // The error code is captured from the enclosing method so the native call inside the
        // callback can write to it.
        Utils.StringToUtf8IntPtr(this.instance, value, (instance, nativeData) =>
        {
            var pgPtr = WordContainer_AppendParagraph(instance, nativeData, ref error);
            // An exception is raised only when the pointer is zero and an error code is also set.
            if(pgPtr == IntPtr.Zero && error != 0)
            {
                throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
            }

            pg = new Paragraph(pgPtr);
        });
        return pg;
    }
    public Paragraph AppendParagraph(byte[] imageBuffer, PictureTypes mediaType, string originalFileName, long width, long height)
    {
        // Null or empty image bytes are rejected before any pinning or native call takes place.
        if(imageBuffer == null || imageBuffer.Length == 0)
        {
            throw new WordException("Cannot append a paragraph with nil or empty picture bytes");
        }

        // The array is pinned so its address stays fixed while native code reads it. The finally
        // block frees the handle even if the callback throws.
        GCHandle gch = GCHandle.Alloc(imageBuffer, GCHandleType.Pinned);
        try
        {
            Paragraph? pg = null;
            IntPtr pinnedImageBufferPtr = gch.AddrOfPinnedObject();
            Utils.StringToUtf8IntPtr(this.instance, originalFileName, (instance, originalFileNamePtr) =>
            {
                int error = 0;
                // The byte count passed is the full array length, and the PictureTypes value is
                // passed as its numeric long.
                var parPtr = WordContainer_AppendParagraphWithPicture(instance, pinnedImageBufferPtr, imageBuffer.Length, (long)mediaType, originalFileNamePtr, width, height, ref error);
                if(parPtr == IntPtr.Zero && error != 0)
                {
                    throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
                }
                pg = new Paragraph(parPtr);
            });
            return pg;
        }
        finally
        {
            gch.Free();
        }
    }

    public Table AppendTable(long columnCount, long rowCount)
    {
        int error = 0;
        var tablePtr = WordContainer_AppendTable(this.instance, columnCount, rowCount, ref error);
        
        if(tablePtr == IntPtr.Zero && error != 0)
        {
            throw new WordException(Marshal.PtrToStringUTF8(Utils.Word_GetErrorDescription(error)) ?? string.Empty);
        }
        else
        {
            return new Table(tablePtr);
        }
    }
    
    public DocumentItem? Item(long index)
    {
        long classType = 0;
        var ptr = WordContainer_ItemAt(this.instance, index, ref classType);
        if(ptr == IntPtr.Zero)
        {
            return null;
        }
        else 
        {
            // The class type selects the wrapper: 0 gives a Paragraph, 1 gives a Table, and any
            // other value falls through to the final null.
            if(classType == 0)
            {
                // Paragraph
                return new Paragraph(ptr);
            }
            else if(classType == 1)
            {
                return new Table(ptr);
            }
        }
        return null;
    }
    public Table Table(long index)
    {
        var ptr = WordContainer_TableAt(this.instance, index);
        if(ptr == IntPtr.Zero)
        {
            return null;
        }
        
        return new Table(ptr);
    }

    public void RemoveItem(DocumentItem item) {
        // A null item is ignored; otherwise only the item's native handle is passed to the removal
        // call.
        if(item == null)
        {
            return;
        }
        WordContainer_RemoveItem(this.instance, item.instance);
    }
}
