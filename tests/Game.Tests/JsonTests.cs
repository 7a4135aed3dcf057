using System;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class JsonTests
{
    [Fact]
    public void ParsesATreeAndWritesItBack()
    {
        Engine.Reset();
        JSONNode root = JSON.Parse("{ \"name\": \"Apache\", \"speed\": 12.5, \"level\": 3, \"armed\": true,"
            + " \"guns\": [ \"chain\", { \"rounds\": 1200 } ], \"none\": null }");

        Assert.Equal(6, root.Count);
        Assert.Equal("Apache", (string)root["name"]);
        Assert.Equal(12.5f, root["speed"].AsFloat);
        Assert.Equal(3, root["level"].AsInt);
        Assert.True(root["armed"].AsBool);
        Assert.Equal("chain", root["guns"][0].Value);
        Assert.Equal(1200, root["guns"][1]["rounds"].AsInt);
        Assert.Equal("Apache", root[0].Value);

        root["guns"].Add(null, new JSONData(false));
        root["speed"].AsDouble = 20;
        Assert.Equal(1200, root["guns"].Remove(1)["rounds"].AsInt);
        Assert.NotNull(root.Remove("none"));

        Assert.Equal("{\"name\":\"Apache\", \"speed\":\"20\", \"level\":\"3\", \"armed\":\"true\", \"guns\":[ \"chain\", \"false\" ]}",
            root.ToString());
    }

    [Fact]
    public void EscapesReadAndWrittenRoundTrip()
    {
        Engine.Reset();
        JSONNode text = JSON.Parse("\"say \\\"hi\\\"\\n\\\\ \\u0041\\/\"");

        Assert.Equal("say \"hi\"\n\\ A/", text.Value);
        Assert.Equal("\"say \\\"hi\\\"\\n\\\\ A/\"", text.ToString());
        Assert.Equal(text.Value, JSON.Parse(text.ToString()).Value);
    }

    [Fact]
    public void MissingEntryIsNullUntilAssignedThenAttaches()
    {
        Engine.Reset();
        JSONNode root = JSON.Parse("{ \"list\": [ 1 ] }");

        JSONNode missing = root["ranks"]["top"];
        Assert.True(missing == null);
        Assert.Null((string)missing);
        Assert.Equal(1, root.Count);

        missing.AsInt = 7;
        root["list"][5].Value = "2";

        Assert.Equal(7, root["ranks"]["top"].AsInt);
        Assert.Equal("2", root["list"][1].Value);
        Assert.Equal("{\"list\":[ \"1\", \"2\" ], \"ranks\":{\"top\":\"7\"}}", root.ToString());
    }

    [Theory]
    [InlineData("{ \"a\": 1 ")]
    [InlineData("[ 1, ]")]
    [InlineData("{ \"a\" 1 }")]
    [InlineData("\"open")]
    [InlineData("\"bad \\q\"")]
    [InlineData("tru")]
    [InlineData("{} extra")]
    public void MalformedTextThrows(string text)
    {
        Engine.Reset();
        Assert.Throws<FormatException>(() => JSON.Parse(text));
    }
}
