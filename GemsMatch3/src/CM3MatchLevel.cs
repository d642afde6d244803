/// <summary>
/// マッチレベルを表す。
/// </summary>
internal sealed class CM3MatchLevel
{
    public string name;

    /// <summary>
    /// The constructor is private, so the three static instances below are the only levels and can
    /// be compared by reference.
    /// </summary>
    private CM3MatchLevel(string n)
    {
        name = n;
    }

    /// <summary>
    /// 現在のチェイン数から、そのマッチレベルを判定する。
    /// </summary>
    /// <param name="chain">チェイン数</param>
	/// <returns>マッチレベル</returns>
    public static CM3MatchLevel GetLevel(int chain)
    {
        if (chain == 3) { return CM3MatchLevel.PROTECT; }
        if (chain == 4) { return CM3MatchLevel.TECHNICAL; }
        // Any chain of five or more, such as 7, yields SUBSTITUTE.
        if (chain >= 5) { return CM3MatchLevel.SUBSTITUTE; }
        // Chains below three, including zero or negatives, have no level, so callers must handle
        // null.
        return null;
    }

    public static readonly CM3MatchLevel PROTECT   = new CM3MatchLevel("protect");
    public static readonly CM3MatchLevel TECHNICAL = new CM3MatchLevel("technical");
    public static readonly CM3MatchLevel SUBSTITUTE = new CM3MatchLevel("substitutes");
}
