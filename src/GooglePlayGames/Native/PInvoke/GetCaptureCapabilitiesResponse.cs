/*
 * Wraps a native capture-capabilities response handle so managed code can read its status and
 * video capability data. The base holder keeps the pointer and calls CallDispose to release it
 * through the native video manager. FromPointer turns a zero handle into a null wrapper, so
 * callers must check for null before calling GetStatus or GetData.
 */
namespace GooglePlayGames.Native.PInvoke {
    using System;
    using System.Runtime.InteropServices;
    using GooglePlayGames.Native.Cwrapper;
    using C = GooglePlayGames.Native.Cwrapper.VideoManager;

    internal class GetCaptureCapabilitiesResponse : BaseReferenceHolder {
        internal GetCaptureCapabilitiesResponse(IntPtr selfPointer)
            : base(selfPointer) {
        }

        protected override void CallDispose(HandleRef selfPointer) {
            C.VideoManager_GetCaptureCapabilitiesResponse_Dispose(SelfPtr());
        }

        internal CommonErrorStatus.ResponseStatus GetStatus() {
            return C.VideoManager_GetCaptureCapabilitiesResponse_GetStatus(SelfPtr());
        }

        internal bool RequestSucceeded() {
            // Any status value above zero counts as success; zero and negative values count as
            // failure.
            return GetStatus() > 0;
        }

        internal NativeVideoCapabilities GetData() {
            return NativeVideoCapabilities.FromPointer(
                C.VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(SelfPtr()));
        }

        internal static GetCaptureCapabilitiesResponse FromPointer(IntPtr pointer) {
            if (pointer.Equals(IntPtr.Zero)) {
                return null;
            }

            return new GetCaptureCapabilitiesResponse(pointer);
        }
    }
}
