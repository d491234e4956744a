/*
 * Describes a POST to "/gift/send" naming target ids, an ask flag and a SendGiftData payload.
 * ToJson builds a JSON array from targets and nests the output of content's own ToJson. _Parse
 * rebuilds the list and delegates content to SendGiftData.Parse.
 */
using SimpleJSON;
using System.Collections.Generic;


public class C2SSendGifts : C2SBaseProtocol
{
    private readonly	string	protocol = "/gift/send";
    public override string Protocol 
	{
		get{ return this.protocol; }
	}
    private readonly	string	protocolName = "SendGifts";
    public override string ProtocolName 
	{
		get{ return this.protocolName; }
	}

    public List<string> targets = new List<string>();
    public bool ask;
    public SendGiftData content;

	public override HttpType GetHttpType()
	{
		return HttpType.POST;
	}

    public JSONNode ToJson()
    {
        JSONObject o = new JSONObject();
        {
            var array = new JSONArray();
            for (int i = 0; i < this.targets.Count; ++i)
            {
                // In SimpleJSON, assigning to index -1 appends, so ["a","b"] becomes a two-element
                // array in the same order.
                array[-1] = this.targets[i];
            }
            o["targets"] = array;
        }
            o["ask"] = this.ask;
            // content must be assigned before ToJson is called, because it is dereferenced here
            // without a check.
            o["content"] = content.ToJson();
        return o;
    }

    protected virtual void _Parse(JSONNode N)
    {
        if (N == null)
        {
            return;
        }
        if (N["targets"] != null)
        {
            // A present "targets" key replaces the list entirely. If its value is not an array,
            // AsArray gives null and the list stays empty.
            this.targets = new List<string>();
            JSONArray N_targets_array = N["targets"].AsArray;
            if (N_targets_array != null)
            {
                for (int i = 0;i < N_targets_array.Count; ++i)
                {
                    // Elements that compare equal to null, such as JSON null literals, are
                    // skipped, so ["a", null, "b"] yields ["a","b"].
                    if (N_targets_array[i] == null)
                        continue;
                    this.targets.Add(N_targets_array[i].Value);
                }
            }
        }
        if (N["ask"] != null)
        {
            this.ask = N["ask"].AsBool;
        }
        if (N["content"] != null)
        {
            this.content = SendGiftData.Parse(N["content"]);
        }
    }

    public static C2SSendGifts Parse(JSONNode N)
    {
        C2SSendGifts n = new C2SSendGifts();
        n._Parse(N);
        return n;
    }
}
