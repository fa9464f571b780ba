// Stand-in for the global MiniJson helper (the copy shipped with a plug-in) that EAWWW/EACouponPopup call.
public static class MiniJson
{
	public static string Serialize(object obj) { return MiniJSON.Json.Serialize(obj); }
}
