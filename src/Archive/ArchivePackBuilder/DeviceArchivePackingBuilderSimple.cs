/*
 * Downloads each playback record to a temporary file and lazily yields one ffmpeg argument per
 * record that stream-copies the temporary file to the record's export file, together with an
 * output name built from the channel and the record's time range. Downloads happen only as the
 * caller enumerates GenerateArguments, one record at a time. Every temporary name is collected in
 * a shared list that GetTempFiles returns, including names from failed downloads. Download
 * progress is passed on through the base class's OnDownloadedProgress event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder.BuilderEventArgs;
using JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder.BuilderException;
using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder
{
	public class DeviceArchivePackingBuilderSimple : ArchivePackBuilderBase
	{
		/// <summary>
		/// Kept in order and never copied. Each record yields exactly one argument unless an
		/// exception ends the enumeration.
		/// </summary>
		private readonly List<PlayBackDeviceRecord> _records;
		private readonly List<string> _tempFiles = new List<string>();

		public PackInfo PackInfo => (PackInfo)packInfo;

		public DeviceArchivePackingBuilderSimple(
			PackInfo packInfo,
			List<PlayBackDeviceRecord> records) : base(packInfo)
		{
			_records = records;
		}

		#region BaseTaskExecutor

		public override void CheckStart()
		{
		}

		public override IEnumerable<FfmpegArgument> GenerateArguments(CancellationTokenSource cancellationTokenSource)
		{
			foreach (var record in _records)
			{
				// This check runs once per record. After a cancelled download lets one record
				// through as an export, the next record stops the loop with
				// OperationCanceledException.
				if (cancellationTokenSource != null)
				{
					cancellationTokenSource.Token.ThrowIfCancellationRequested();
				}

				var isNeedExport = false;
				var isDownloaded = false;
				try
				{
					isDownloaded = DownloadingFile(cancellationTokenSource, record);
				}
				catch (OperationCanceledException)
				{
					// A cancelled download is not an error here. The record still gets pack
					// arguments, with the export flag set.
					isNeedExport = true;
				}
				catch (Exception e)
				{
					throw (e);
				}

				// A download that failed gives the error marker, not a pack of what it left.
				if (!isDownloaded && !isNeedExport)
				{
					yield return new FfmpegArgument(true);
					continue;
				}

				var args = Pack(record.TemporaryFileName, record.ExportFileName, (API.Vendor)record.DeviceVendorType);
				var file = GenerateFileName(record);
				yield return new FfmpegArgument(args, record.ExportFileName, file, isNeedExport);
			}
		}

		/// <summary>
		/// One argument per record, error markers included, so this matches the number of items
		/// GenerateArguments yields.
		/// </summary>
		public override int GetCountFragments()
		{
			return _records.Count;
		}

		/// <summary>
		/// This builder works per record and keeps no fragment list, so any call throws.
		/// </summary>
		public override List<PackFragment> GetFragments()
		{
			throw new NotSupportedException();
		}

		public override List<string> GetTempFiles()
		{
			return _tempFiles;
		}

		#endregion

		#region EventHandlers

		private void downloading_OnDownloadProgress(object sender, DownloadProgressUpdatedEventArgs e)
		{
			if (OnDownloadedProgress != null)
				OnDownloadedProgress(this, e);
		}

		#endregion

		#region DownloadedFile

		private bool DownloadingFile(
			CancellationTokenSource cancellationTokenSource,
			PlayBackDeviceRecord fragmentRecord)
		{
			string fileName;
			DownloadingRecord downloadingRecord;
			bool isSuccess;
			try
			{
				if (cancellationTokenSource != null)
				{
					cancellationTokenSource.Token.ThrowIfCancellationRequested();
				}

				fileName = GetTempFileName();
				// Both names are recorded before the download runs, so a download that fails or is
				// cancelled still leaves its files visible for cleanup.
				_tempFiles.Add(fileName + ".rva");
				_tempFiles.Add(fileName);
				downloadingRecord = new DownloadingRecord(fragmentRecord, fileName, cancellationTokenSource);
				downloadingRecord.OnDownloadProgress += downloading_OnDownloadProgress;

				isSuccess = downloadingRecord.Execute();
			}
			catch (OperationCanceledException e)
			{
				throw e;
			}
			catch (AggregateException exception)
			{
				// A cancellation inside the wrapped failures becomes a plain
				// OperationCanceledException, which GenerateArguments treats as an export. A lost
				// connection is rethrown as its own type and ends the enumeration.
				if (exception.InnerExceptions.Any(innerExc =>
					(innerExc is TaskCanceledException || innerExc is OperationCanceledException)))
				{
					throw new OperationCanceledException();
				}
				if (exception.InnerExceptions.Any(innerExc =>
					(innerExc is TaskCanceledException || innerExc is DownloadedLostConnectionException)))
				{
					throw new DownloadedLostConnectionException();
				}

				throw;
			}

			return isSuccess;
		}

		#endregion

		private string GenerateFileName(PlayBackDeviceRecord record)
		{
			return GetFileName(OutputDirectory, record.CoupledChannel, record.NetRecordFileInfo.StartTime,
				record.NetRecordFileInfo.EndTime);
		}

		private string Pack(string inputFilePath,
			string outputFilePath,
			API.Vendor vendor)
		{
			if (!File.Exists(inputFilePath))
				throw new FileNotFoundException("входной файл не найден", nameof(inputFilePath));

			if (string.IsNullOrEmpty(outputFilePath))
				throw new ArgumentNullException(nameof(outputFilePath));

			if (vendor == null)
				throw new ArgumentNullException(nameof(vendor));

			// Example: input a.tmp, output b.mp4 and vendor Dahua give -f h264 -i "a.tmp" -vcodec
			// copy "b.mp4". Any other vendor gives the same string without the input format,
			// starting with a space.
			var newFormat = vendor == API.Vendor.Dahua ? "-f h264" : string.Empty;

			return string.Format(@"{0} -i ""{1}"" -vcodec copy ""{2}""",
				newFormat,
				inputFilePath,
				outputFilePath);
		}

	}
}
