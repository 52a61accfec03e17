/// <summary>
/// Values start at 1, so HasSymbolAndMatch is 3, the bitwise union of HasSymbol and HasMatch.
/// </summary>
internal enum MatchState
{
	HasSymbol = 1,
	HasMatch,
	HasSymbolAndMatch
}
