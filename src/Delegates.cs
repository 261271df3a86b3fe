/*
 * Declares callback signatures for native interop; the bool result is marshalled as a single byte.
 */
using System.Runtime.InteropServices;

[return: MarshalAs(UnmanagedType.U1)]
internal delegate bool InvokeFeatureActivationOnMainThreadDelegate(long data);

internal delegate void OnDiskSpaceNotificationDelegate(string message);
