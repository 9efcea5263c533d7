/*
 * Holds the parameters of an archive export. PackFragment is a time range within one day.
 * PackInfoBase holds the output settings, with MKV as the default format. Its subclasses add
 * either fragments with channel ids and a mode, or a list of archive events.
 */
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder
{

	public class PackFragment
	{

		public readonly System.DateTime Date;
		public readonly System.TimeSpan Start;
		public readonly System.TimeSpan End;

		public System.DateTime DateStart
		{
			// The time part of Date is discarded, so a Date at 15:30 with Start 01:00 gives 01:00
			// on that day.
			get { return Date.Date.Add(Start); }
		}


		public System.DateTime DateEnd
		{
			// An End past 24 hours rolls into the next day.
			get { return Date.Date.Add(End); }
		}

		public PackFragment(System.DateTime date, System.TimeSpan start, System.TimeSpan end)
		{
			Date = date;
			Start = start;
			End = end;
		}
	}

	abstract public class PackInfoBase
	{
		protected PackInfoBase()
		{
			OutputFormat = PackFormats.MKV;
		}

		public string FileName { get; set; }

		public bool CreateNewFileIfExist { get; set; }

		public string OutputDirectory { get; set; }

		public string OutputFormat { get; set; }

		/// <summary>
		/// The constructor sets only OutputFormat, so Fps stays 0 unless set; DefaultFps is not
		/// applied here.
		/// </summary>
		public int Fps { get; set; }

		public const int DefaultFps = 25; 
	}

	public class PackInfoFragments : PackInfoBase
	{
		public System.Collections.Generic.List<PackFragment> PackFragments { get; set; }
		public List<long> IdChannels;
		public ExportArchiveMode ExportArchiveMode;
	}

	public class PackInfo : PackInfoBase
	{
		public System.Collections.Generic.List<IArchiveEvent> ArchiveEvents { get; set; }
	}


}
