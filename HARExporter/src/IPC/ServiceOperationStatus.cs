/*
 * Status codes that service operations report to callers. DataContract and EnumMember let WCF
 * serialize each marked member by name, and the explicit values stay fixed whatever the
 * declaration order.
 */
using System.Runtime.Serialization;

namespace HAR.Exporter.IPC
{
	[DataContract]
	public enum ServiceOperationStatus
	{
		[EnumMember]
		Success = 0,

		[EnumMember]
		UnknownError = 1,

		[EnumMember]
		SearchTextEmpty = 2,

		[EnumMember]
		SearchPidError = 3,

		[EnumMember]
		ExportHarError = 4,

		[EnumMember]
		ExportHarProcessIDInvalidAndMarkerInvalid = 5,

		[EnumMember]
		ExportHarProcessIDInvalid = 6,

		[EnumMember]
		ExportHarMarkerInvalid = 7,

		[EnumMember]
		ExportHarPathInvalid = 8,

		[EnumMember]
		ClearLogError = 10,

		[EnumMember]
		CloseFiddlerError = 11,

		[EnumMember]
		Invalid = 99
	}
}
