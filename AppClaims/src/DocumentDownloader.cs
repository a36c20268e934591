/*
 * Fetches a document as a stream in two sequential API calls, and models an outcome as either a
 * message or a pair of numbers. The downloader first asks the document API for a download token,
 * built from the document, membership and person identifiers in the key. It then sends those same
 * identifiers plus the token to the download API. The result type's static factories each fix
 * IsNumeric and Kind together, so callers pick a factory rather than setting fields.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;

namespace App.Claims {
internal sealed class DocumentDownloader : IFileDownloader<InboxDocumentService.FileKey> {
	/// <summary>
	/// Both APIs are wrapped in Lazy, so they are created only on the first Value access inside
	/// DownloadAsync, not when the downloader is constructed.
	/// </summary>
	private readonly Lazy<IDocumentApi> _documentsApi;
	private readonly Lazy<IDocumentDownloadApi> _documentDownloadApi;

	public DocumentDownloader(
		Lazy<IDocumentApi> documentsApi,
		Lazy<IDocumentDownloadApi> documentDownloadApi)
	{
		_documentsApi = documentsApi;
		_documentDownloadApi = documentDownloadApi;
	}

	/// <summary>
	/// The token call must finish first because its result is a field of the second request. The
	/// key's DocumentId is sent as DocumentId in the lookup but as Id in the download request.
	/// </summary>
	public async Task<Stream> DownloadAsync(InboxDocumentService.FileKey documentDownloadRequest, CancellationToken cancellationToken)
	{
		var generateDocumentRequest = new DocumentLookup()
		{
			DocumentId = documentDownloadRequest.DocumentId,
			MembershipNumber = documentDownloadRequest.MembershipId,
			PersonId = documentDownloadRequest.LoggedInPersonId,
		};

		var downloadToken = await _documentsApi.Value.GenerateDocumentDownloadTokenAsync(generateDocumentRequest, cancellationToken).ConfigureAwait(false);

		var documentDownloadRequestData = new DocumentDownloadRequest()
		{
			Id = documentDownloadRequest.DocumentId,
			MembershipNumber = documentDownloadRequest.MembershipId,
			PersonId = documentDownloadRequest.LoggedInPersonId,
			DownloadToken = downloadToken,
		};

		var fileStreamData = await _documentDownloadApi.Value.InitiateFileDownloadAsync(documentDownloadRequestData, cancellationToken).ConfigureAwait(false);

		// The stream is returned as received; this method neither reads nor disposes it.
		return fileStreamData;
	}
}
/// <summary>
/// IsNumeric is true only from FromNumbers, where FirstNumber and SecondNumber are set and Message
/// stays null; every other factory sets Message and leaves both numbers null.
/// </summary>
internal sealed class DownloadResult
{
	public bool IsNumeric { get; set; }
	public long? FirstNumber { get; set; }
	public int? SecondNumber { get; set; }
	public string Message { get; set; }
	public LoadMode Kind { get; set; }
	public static DownloadResult FromMessage(string errorCode)
	{
		return new DownloadResult
		{
			IsNumeric = false,
			Message = errorCode,
			Kind = LoadMode.IsUploadFilePause,
		};
	}

	/// <summary>
	/// Uses a fixed message code with the Preload kind, rather than one supplied by the caller.
	/// </summary>
	public static DownloadResult FromDefaultMessage()
	{
		return new DownloadResult
		{
			IsNumeric = false,
			Message = "AVSDOCS035",
			Kind = LoadMode.Preload,
		};
	}

	public static DownloadResult FromNumbers(long transactionId, int nextStepTime)
	{
		return new DownloadResult
		{
			IsNumeric = true,
			FirstNumber = transactionId,
			SecondNumber = nextStepTime,
			Kind = LoadMode.IsUploadFileSuccess,
		};
	}

	public static DownloadResult FromFailure(string errorMessageCode)
	{
		return new DownloadResult
		{
			IsNumeric = false,
			Message = errorMessageCode,
			Kind = LoadMode.IsUploadFileError,
		};
	}
}
}
