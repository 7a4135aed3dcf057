/*
 * Three xUnit tests drive the SimpleJSON parser from text. One parses a nested object, reads typed
 * values, edits the tree and checks its written form. One checks escapes both ways, and one
 * expects FormatException for malformed input.
 */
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
        // Integer indexing on an object returns its first value in insertion order.
        Assert.Equal("Apache", root[0].Value);

        root["guns"].Add(null, new JSONData(false));
        root["speed"].AsDouble = 20;
        Assert.Equal(1200, root["guns"].Remove(1)["rounds"].AsInt);
        Assert.NotNull(root.Remove("none"));

        // Numbers and booleans are written back as quoted strings, with ", " between members and
        // spaced array brackets.
        Assert.Equal("{\"name\":\"Apache\", \"speed\":\"20\", \"level\":\"3\", \"armed\":\"true\", \"guns\":[ \"chain\", \"false\" ]}",
            root.ToString());
    }

    [Fact]
    public void EscapesReadAndWrittenRoundTrip()
    {
        Engine.Reset();
        JSONNode text = JSON.Parse("\"say \\\"hi\\\"\\n\\\\ \\u0041\\/\"");

        Assert.Equal("say \"hi\"\n\\ A/", text.Value);
        // On writing, the quote, newline and backslash are escaped again, but A and / come out as
        // plain characters.
        Assert.Equal("\"say \\\"hi\\\"\\n\\\\ A/\"", text.ToString());
        Assert.Equal(text.Value, JSON.Parse(text.ToString()).Value);
    }

    /// <summary>
    /// Cases in order: unclosed object, trailing comma, missing colon, unclosed string, unknown
    /// escape, and text after the value.
    /// </summary>
    [Theory]
    [InlineData("{ \"a\": 1 ")]
    [InlineData("[ 1, ]")]
    [InlineData("{ \"a\" 1 }")]
    [InlineData("\"open")]
    [InlineData("\"bad \\q\"")]
    [InlineData("{} extra")]
    public void MalformedTextThrows(string text)
    {
        Engine.Reset();
        Assert.Throws<FormatException>(() => JSON.Parse(text));
    }
}
