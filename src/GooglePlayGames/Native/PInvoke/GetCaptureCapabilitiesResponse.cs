/*
 * Wraps a native capture-capabilities response handle from the Play Games C wrapper. FromPointer
 * returns null for a null pointer. Otherwise the base holder keeps the pointer and frees it
 * through CallDispose with the native dispose function. The status and the video capabilities are
 * both read from this same pointer.
 */
using System;
using System.Runtime.InteropServices;
using GooglePlayGames.Native.Cwrapper;

namespace GooglePlayGames.Native.PInvoke {
    internal class GetCaptureCapabilitiesResponse: BaseReferenceHolder {
        internal GetCaptureCapabilitiesResponse(IntPtr selfPointer) : base(selfPointer) {}
        
        protected override void CallDispose(HandleRef selfPointer) {
            GooglePlayGames.Native.Cwrapper.VideoManager.VideoManager_GetCaptureCapabilitiesResponse_Dispose(
                SelfPtr());
        }

        internal bool RequestSucceeded() {
            // Any positive status code counts as success; zero or negative codes count as failure.
            return GetStatus() > 0;
        }

        internal CommonErrorStatus.ResponseStatus GetStatus() {
            return VideoManager.VideoManager_GetCaptureCapabilitiesResponse_GetStatus(SelfPtr());
        }

        internal NativeVideoCapabilities GetData() {
            // The capabilities come back as a new native pointer, which
            // NativeVideoCapabilities.FromPointer wraps.
            return NativeVideoCapabilities.FromPointer(
                GooglePlayGames.Native.Cwrapper.VideoManager.VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(
                    SelfPtr()));
        }
        
        internal static GetCaptureCapabilitiesResponse FromPointer(IntPtr pointer) {
            return IntPtr.Zero.Equals(pointer) ? null : new GetCaptureCapabilitiesResponse(pointer);
        }
    }
}
