using System;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder.BuilderEventArgs
{
	/// <summary>
	/// Класс - аргумент - событие
	/// Инкапсулирует аргументы события об окончании процесса упаковки
	/// </summary>
	public class ArchivePackFinishEventArgs : EventArgs
	{
		/// <summary>
		/// Set by whoever raises the packing-finished event.
		/// </summary>
		public bool HasError { get; private set; }

		public ArchivePackFinishEventArgs(bool hasError)
		{
			HasError = hasError;
		}
	}
}
