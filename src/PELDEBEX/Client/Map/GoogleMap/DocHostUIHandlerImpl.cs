/*
 * Gives MSHTML a custom host UI handler whose main job is to expose one object to page script as
 * window.external. Most other callbacks return without acting or hand back null. ShowContextMenu
 * and TranslateUrl decline by throwing a COMException.
 */
using System;
using System.Runtime.InteropServices;

namespace PELDEBEX.Client.Map.GoogleMap
{
    class DocHostUIHandlerImpl : MsHtmHstInterop.IDocHostUIHandler
    {
        /// <summary>
        /// Object handed out by GetExternal; it is set once at construction and never replaced.
        /// </summary>
        private readonly object m_externalObject;

        public DocHostUIHandlerImpl(object pExternalObject)
        {
            m_externalObject = pExternalObject;
        }

        public void EnableModeless(int fEnable)
        {
        }

        public void GetOptionKeyPath(out string pchKey, uint dw)
        {
            pchKey = null;
        }

        public void TranslateAccelerator(ref MsHtmHstInterop.tagMSG lpmsg, ref Guid pguidCmdGroup, uint nCmdId)
        {
        }

        public void FilterDataObject(MsHtmHstInterop.IDataObject pDO, out MsHtmHstInterop.IDataObject ppDORet)
        {
            ppDORet = null;
        }

        public void OnFrameWindowActivate(int fActivate)
        {
        }

        public void UpdateUI()
        {
        }

        public void ShowContextMenu(uint dwId, ref MsHtmHstInterop.tagPOINT ppt, [MarshalAs(UnmanagedType.Interface)] object pcmdtReserved, [MarshalAs(UnmanagedType.IDispatch)] object pdispReserved)
        {
            // The COMException carries HRESULT 1 (S_FALSE) back to MSHTML, which tells it the host
            // showed no menu of its own, so the browser's default context menu applies.
            throw new COMException("", 1);
        }

        public void TranslateUrl(uint dwTranslate, ref ushort pchURLIn, IntPtr ppchURLOut)
        {
            // Same S_FALSE route as ShowContextMenu, so the URL is left untranslated.
            throw new COMException("", 1);
        }

        public void ShowUI(uint dwId, MsHtmHstInterop.IOleInPlaceActiveObject pActiveObject, MsHtmHstInterop.IOleCommandTarget pCommandTarget, MsHtmHstInterop.IOleInPlaceFrame pFrame, MsHtmHstInterop.IOleInPlaceUIWindow pDoc)
        {
        }

        public void GetExternal(out object ppDispatch)
        {
            // When page script reaches window.external it gets this object, so that object's
            // public COM-visible members become callable from JavaScript.
            ppDispatch = m_externalObject;
        }

        public void ResizeBorder(ref MsHtmHstInterop.tagRECT prcBorder, MsHtmHstInterop.IOleInPlaceUIWindow pUIWindow, int fRameWindow)
        {
        }

        public void GetDropTarget(MsHtmHstInterop.IDropTarget pDropTarget, out MsHtmHstInterop.IDropTarget ppDropTarget)
        {
            ppDropTarget = null;
        }

        public void GetHostInfo(ref MsHtmHstInterop._DOCHOSTUIINFO pInfo)
        {
        }

        public void HideUI()
        {
        }

        public void OnDocWindowActivate(int fActivate)
        {
        }
    }
}
