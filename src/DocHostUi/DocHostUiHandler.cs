/*
 * Implements MSHTML's document host UI callbacks so that a caller-supplied object is handed to the
 * browser as its external object, while almost every other hook does nothing. The constructor
 * stores the object once, and GetExternal returns that same reference on every call. Output
 * parameters are set to null. ShowContextMenu and TranslateUrl throw a COMException with HRESULT
 * 1, which the interop layer passes back to MSHTML as that return code instead of success.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using MsHtmHstInterop;

namespace DocHostUi
{
    internal class DocHostUiHandler : IDocHostUIHandler
    {
        /// <summary>
        /// Set only in the constructor and never reassigned. It may be null, and GetExternal
        /// returns it unchanged.
        /// </summary>
        private readonly object externalObject;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DocHostUiHandler(object external)
        {
            this.externalObject = external;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableModeless(int enable)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetOptionKeyPath(out string key, uint reserved)
        {
            key = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TranslateAccelerator(ref tagMSG message, ref Guid commandGroup, uint commandId)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void FilterDataObject(IDataObject dataObject, out IDataObject filtered)
        {
            filtered = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnFrameWindowActivate(int activate)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateUI()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowContextMenu(uint menuId, ref tagPOINT point, object commandTarget, object dispatch)
        {
            // HRESULT 1 is S_FALSE, which tells MSHTML the host showed no menu of its own, so the
            // browser's default context menu still appears.
            throw new COMException("", 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void TranslateUrl(uint translate, ref ushort urlIn, IntPtr urlOut)
        {
            // Returning S_FALSE signals that the URL was not translated. urlOut is left untouched,
            // so MSHTML keeps the original address.
            throw new COMException("", 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowUI(uint id, IOleInPlaceActiveObject activeObject, IOleCommandTarget commandTarget, IOleInPlaceFrame frame, IOleInPlaceUIWindow document)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetExternal(out object external)
        {
            external = this.externalObject;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResizeBorder(ref tagRECT border, IOleInPlaceUIWindow window, int frameWindow)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetDropTarget(IDropTarget dropTarget, out IDropTarget result)
        {
            // A null result tells MSHTML to keep the drop target it passed in rather than a host
            // replacement.
            result = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetHostInfo(ref _DOCHOSTUIINFO info)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HideUI()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnDocWindowActivate(int activate)
        {
        }
    }
}
