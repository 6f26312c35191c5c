namespace cliext
{
	public class LevelList : cliext.impl.LevelListImpl
	{
		public LevelList(LevelList _Right)
			: base(_Right)
		{	// construct from right operand
		}

		/// <summary>
		/// The copy is built through the copy constructor, so it is a LevelList too.
		/// </summary>
		public override object Clone()
		{	// create backup copy
			return new LevelList(this);
		}

		public LevelList()
		{	// construct empty list
		}
	}
}
