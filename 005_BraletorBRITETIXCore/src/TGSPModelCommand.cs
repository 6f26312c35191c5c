/*
 * Base class for commands that restore the whole model from snapshots. The constructor creates the
 * OldModel and NewModel streams. Undo passes OldModel to RestoreData and redo passes NewModel, so
 * subclasses must override RestoreData. Saving writes the base fields, then OldModel, then
 * NewModel, each compressed, and loading reads them back in that same order.
 */
using System;
using System.IO;
using Braletor.Common;
using Braletor.Common.IO;

namespace Braletor.BRITETIX.Core
{
	public class TGSPModelCommand : TGSPCommand
	{
		public TGSPModelCommand(TGSPModel AModel)
			: base(AModel)
		{
			OldModel = new MemoryStreamEx();
			NewModel = new MemoryStreamEx();
		}

		protected override void OnDispose()
		{
			if (OldModel != null)
			{
				OldModel.Dispose();
				OldModel = null;
			}
			if (NewModel != null)
			{
				NewModel.Dispose();
				NewModel = null;
			}
			base.OnDispose();
		}

		protected virtual void RestoreData(Stream ASource)
		{
			throw new NotImplementedException("需要重写");
		}

		internal override void DoRedo()
		{
			RestoreData(NewModel);
		}

		internal override void DoUndo()
		{
			RestoreData(OldModel);
		}

		public override void LoadFromStream(Stream AStream)
		{
			base.LoadFromStream(AStream);
			IOUtility.LoadAndDecompressStream(AStream, OldModel);
			IOUtility.LoadAndDecompressStream(AStream, NewModel);
		}

		public override void SaveToStream(Stream AStream)
		{
			base.SaveToStream(AStream);
			IOUtility.SaveAndCompressStream(OldModel, AStream);
			IOUtility.SaveAndCompressStream(NewModel, AStream);
		}

		public Stream OldModel { get; private set; }

		public Stream NewModel { get; private set; }
	}
}
