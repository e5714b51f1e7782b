using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootShowsTitleMenuWithMusicAndStoredOptions()
	{
		Main main = Game.Start();
		Assert.Equal(MouseState.menuScreen, main.mouseState);
		Assert.True(main.asMusic.isPlaying);
		Assert.Equal("musicLevel", main.asMusic.clip.name);
		Assert.Equal(0.7f, main.asMusic.volume);

		PlayerPrefs.SetInt("OptMusic", 0);
		main = Game.Restart();
		Assert.False(main.bMusic);
		Assert.Equal(0f, main.asMusic.volume);
	}

	[Fact]
	public void LeakOverlayCountsGrowWithNewObjects()
	{
		Game.Start();
		Game.Wait(1.1f);
		int Count(string label) => int.Parse(GUILayout.labels.First(l => l.StartsWith(label + " ")).Split(' ')[1]);
		int objects = Count("GameObjects"), all = Count("All");
		Assert.Equal(7, GUILayout.labels.Count);
		for (int i = 0; i < 5; i++) new GameObject("extra");
		Game.Wait(1.1f);
		Assert.Equal(objects + 5, Count("GameObjects"));
		Assert.True(Count("All") > all);
	}
}
