/*
 * Exception whose message always comes from the PackingNotFoundException_Message resource.
 */
using System;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder.BuilderException
{
	public class PackingNotFoundException : Exception
	{
		public PackingNotFoundException() : base(Resources.PackingNotFoundException_Message) { }
	}
}
