using System;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder.BuilderEventArgs
{
	/// <summary>
	/// Класс - аргумент - событие
	/// Инкапсулирует аргументы события увеличения процесса упаковки
	/// </summary>
	public class ArchivePackNextEventArgs : EventArgs
	{
		/// <summary>
		/// Position of the fragment just packed, out of Count.
		/// </summary>
		public int Index { get; private set; }
		public int Count { get; private set; }

		public ArchivePackNextEventArgs(int index,int count)
		{
			Index = index;
			Count = count;
		}

	}
}
