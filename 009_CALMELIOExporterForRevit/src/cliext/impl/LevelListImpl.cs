namespace cliext.impl
{
	/// <summary>
	/// Adds no members and only forwards both constructors to the base list.
	/// </summary>
	public class LevelListImpl : LevelListBase
	{
		public LevelListImpl(LevelListImpl _Right)
			: base(_Right)
		{	// construct from right operand
		}

		public LevelListImpl()
		{	// construct empty list
		}
	}
}
