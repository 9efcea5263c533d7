using System;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder.BuilderEventArgs
{
	/// <summary>
	/// Класс - аргумент - событие
	/// Инкапсулирует аргументы события запуска процесса упаковки
	/// </summary>
	public class ArchivePackStartEventArgs : EventArgs
	{
		/// <summary>
		/// Number of fragments to be packed, as reported when packing starts.
		/// </summary>
		public int Count { get; private set; }

		public ArchivePackStartEventArgs(int count)
		{
			Count = count;
		}
	}
}
