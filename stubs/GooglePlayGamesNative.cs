// Stand-in for the Play Games native video layer: the managed holder of a native pointer (PInvoke) and the
// C wrapper's VideoManager functions (Cwrapper), over a stand-in native side that keeps each capture
// capabilities response, its status and capabilities, behind its pointer until it is disposed.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GooglePlayGames.Native.Cwrapper {
	internal static class CommonErrorStatus {
		internal enum ResponseStatus {
			VALID = 1,
			VALID_BUT_STALE = 2,
			ERROR_LICENSE_CHECK_FAILED = -1,
			ERROR_INTERNAL = -2,
			ERROR_NOT_AUTHORIZED = -3,
			ERROR_VERSION_UPDATE_REQUIRED = -4,
			ERROR_TIMEOUT = -5,
		}
	}

	internal static class VideoManager {
		static readonly Dictionary<IntPtr, (CommonErrorStatus.ResponseStatus status, IntPtr capabilities)> responses = new();
		static int last;

		// The native side's answer to a capture capabilities request.
		internal static IntPtr NewCaptureCapabilitiesResponse(CommonErrorStatus.ResponseStatus status, IntPtr capabilities) {
			var pointer = new IntPtr(++last);
			responses[pointer] = (status, capabilities);
			return pointer;
		}

		internal static void VideoManager_GetCaptureCapabilitiesResponse_Dispose(HandleRef self) => responses.Remove(self.Handle);

		internal static CommonErrorStatus.ResponseStatus VideoManager_GetCaptureCapabilitiesResponse_GetStatus(HandleRef self) =>
			responses[self.Handle].status;

		internal static IntPtr VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(HandleRef self) =>
			responses[self.Handle].capabilities;
	}
}

namespace GooglePlayGames.Native.PInvoke {
	internal abstract class BaseReferenceHolder : IDisposable {
		readonly HandleRef self;
		bool disposed;

		internal BaseReferenceHolder(IntPtr pointer) => self = new HandleRef(this, pointer);

		internal HandleRef SelfPtr() => self;

		protected abstract void CallDispose(HandleRef selfPointer);

		public void Dispose() {
			if (!disposed) CallDispose(self);
			disposed = true;
		}
	}

	internal class NativeVideoCapabilities : BaseReferenceHolder {
		internal NativeVideoCapabilities(IntPtr pointer) : base(pointer) {}

		// The native side frees the capabilities with their response.
		protected override void CallDispose(HandleRef selfPointer) {}

		internal static NativeVideoCapabilities FromPointer(IntPtr pointer) => pointer == IntPtr.Zero ? null : new NativeVideoCapabilities(pointer);
	}
}
