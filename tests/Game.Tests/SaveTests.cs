/*
 * Round-trips a save through Storage parsing and serialising. It checks that fields of several
 * kinds survive: numbers, a long timestamp, string and object lists, a keyed level map and a
 * string with escapes.
 */
using SimpleJSON;
using Xunit;

public class SaveTests
{
    const string Saved = "{\"currency\":{\"tp\":499,\"tc\":2,\"etc\":1765700000,\"dp\":[\"3\",\"7\"],\"prop\":[{\"i\":16,\"n\":2}]}," +
        "\"mapProxy\":{\"lastLv\":1012,\"maps\":[{\"mapId\":1,\"stage\":2,\"levs\":{\"1011\":{\"p\":1,\"t\":3,\"fls\":120}}}]}," +
        "\"global\":{\"createTime\":1765700000123,\"firstPlay\":1}," +
        "\"basic\":{\"playerId\":\"p-42\",\"deviceId\":\"dev \\\"one\\\"\\u00e9\",\"inFriends\":5}}";

    [Fact]
    public void StorageWrittenAndReadBackKeepsEveryField()
    {
        Storage first = Storage.Parse(JSON.Parse(Saved));
        string written = first.ToJson();
        Storage second = Storage.Parse(JSON.Parse(written));

        // Compared with the first output, not with the input text, so only the written form has to
        // stay stable across a second trip.
        Assert.Equal(written, second.ToJson());
        Assert.Equal(499, second.currency.tp);
        Assert.Equal(new[] { "3", "7" }, second.currency.dp.ToArray());
        Assert.Equal(2, second.currency.prop.Find(p => p.i == 16).n);
        Assert.Equal(1765700000123L, second.global.createTime);
        Assert.Equal(1012, second.mapProxy.lastLv);
        Assert.Equal(3, second.mapProxy.maps[0].levs["1011"].t);
        Assert.Equal("dev \"one\"\u00e9", second.basic.deviceId);
        Assert.Equal(5, second.basic.inFriends);
    }
}
