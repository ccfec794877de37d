using System;
using System.IO;
using System.Linq;
using HappyRacingStart;
using UnityEngine;
using Xunit;

// The texts the game composes from ids (characters, abilities, packs, tricks, messages) are English, not keys.
public class LocalisationTests
{
	[Fact]
	public void ComposedKeysHaveEnglishTexts()
	{
		EngineHost.Reset();
		Environment.SetEnvironmentVariable("HAPPYRACING_DATA", Path.Combine(Path.GetTempPath(), "hr-loc-" + Guid.NewGuid()));
		Scene.Build();
		Commands.Frames(1);
		AbilitiesType[] abilities = (AbilitiesType[])Enum.GetValues(typeof(AbilitiesType));
		string[] texts = GUIManager.GUICharacters.Select(c => c.CharacterName)
			.Concat(abilities.SelectMany(a => new[] { GUIManager.GUICharacters[0].NameAbility(a), GUIManager.GUICharacters[0].DescriptionAbility(a) }))
			.Concat(LevelManager.Instance.Packs.Select(p => p.PackName))
			.Concat(Enum.GetNames(typeof(TrickIdentifier)).Select(n => LocalisationManager.LocalizedStringOrSource("ui.trick." + n.ToLower())))
			.Concat(Enum.GetNames(typeof(MessagePopup.MessageType)).Select(n => LocalisationManager.LocalizedStringOrSource("ui.popup.message." + n.ToLowerInvariant())))
			.ToArray();
		Assert.All(texts, text => Assert.DoesNotMatch(@"^[a-z_]+(\.[a-z0-9_]+)+$", text));
	}
}
