using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CoreTests
{
	[Fact]
	public void GhostFileHeaderRoundTripsThroughBinaryDataHelper()
	{
		FileHeader_V1 header = new FileHeader_V1
		{
			version = 1,
			creationDate = new DateData { year = 2026, month = 12, day = 11, hour = 9, minute = 30, second = 5 },
			duration = 42.5f,
			size = 1234,
			isFinished = true,
			levelID = "level_1_1",
			characterID = "mario"
		};
		byte[] bytes = BinaryDataHelper.WriteBinary(header);
		FileHeader_V1 read = BinaryDataHelper.ReadBinary<FileHeader_V1>(bytes);
		Assert.Equal(42.5f, read.duration);
		Assert.Equal(1234, read.size);
		Assert.True(read.isFinished);
		Assert.Equal("level_1_1", read.levelID);
		Assert.Equal("mario", read.characterID);
		Assert.Equal(30, read.creationDate.minute);
	}

	[Fact]
	public void BezierCurvePassesThroughEndsAndBlendsBetween()
	{
		Bezier2D curve = new Bezier2D(new List<Vector2> { new Vector2(0f, 0f), new Vector2(1f, 2f), new Vector2(2f, 0f) });
		Assert.Equal(new Vector2(0f, 0f), curve.Evaluate(0f));
		Assert.Equal(new Vector2(2f, 0f), curve.Evaluate(1f));
		Assert.Equal(new Vector2(1f, 1f), curve.Evaluate(0.5f));
	}
}
