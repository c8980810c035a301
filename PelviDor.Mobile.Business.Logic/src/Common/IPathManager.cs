/*
 * Declares where files live in device storage and how they are removed. Photo, signature, MO
 * backup and document locations each have a default getter, an alternative getter and a combined
 * getter whose Tuple pairs a PathTypeEnum with the path string. DeleteFilesAsync takes a path with
 * or without a search pattern, while HasFilesInAsync always needs one. Loading comes through
 * IAsyncLoadable.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Common
{
	/// <summary>
	/// Provides a set of methods to manage locations and file paths in device storage
	/// </summary>
	public interface IPathManager : IAsyncLoadable
	{
		string GetAssignmentsLocation();

		string GetSyncProcessedItemsLocation();

		string GetCurrentExecutionPath();

		/// <summary>
		/// Gets the paths of uploadable files corresponding to the specified FileType
		/// </summary>
		/// <param name="type"></param>
		/// <returns>A list of file path for a given file type</returns>
		Task<IList<string>> GetPathsAsync(FileUploadTypeEnum type);

		/// <summary>
		/// Item1 tags which kind of path Item2 holds, so callers that keep only the string lose
		/// that distinction.
		/// </summary>
		Task<Tuple<PathTypeEnum, string>> GetSignatureLocationAsync();

		Task<Tuple<PathTypeEnum, string>> GetPhotoLocationAsync();

		Task DeleteFilesAsync(string path);

		Task DeleteFilesAsync(string path, string searchPattern);

		Task<bool> HasFilesInAsync(string path, string searchPattern);

		Task<string> GetUsableStorageCardPathAsync(string path);

		Task<string> GetAlternativeSignatureLocationAsync();

		Task<string> GetAlternativePhotoLocationAsync();

		Task<string> GetDefaultSignatureLocationAsync();

		Task<string> GetDefaultPhotoLocationAsync();

		Task<string> GetAlternativeMOBackupPathAsync();

		Task<string> GetDefaultMOBackupPathAsync();

		Task<Tuple<PathTypeEnum, string>> GetMOBackupPathAsync();

		Task<Tuple<PathTypeEnum, string>> GetDocumentPathAsync();

		string GetTemporaryPhotoImageLocation();

		Task<string> GetAlternativeDocumentPathAsync();

		Task<string> GetDefaultDocumentPathAsync();
	}
}
