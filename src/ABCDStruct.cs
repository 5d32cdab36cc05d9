/// <summary>
/// Four 32-bit state words of a block hash computation.
/// </summary>
internal struct ABCDStruct
{
	/// <summary>
	/// Each field holds one 32-bit word of the block hash state.
	/// </summary>
	public uint A;
	public uint B;
	public uint C;
	public uint D;
}
