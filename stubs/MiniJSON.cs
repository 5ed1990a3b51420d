// Stand-in for the MiniJSON helper: encodes dictionaries, lists, strings, numbers, booleans and null
// as JSON text, through Newtonsoft.Json.
using Newtonsoft.Json;

public class MiniJSON
{
	public static string jsonEncode(object json) {
		return JsonConvert.SerializeObject(json);
	}
}
