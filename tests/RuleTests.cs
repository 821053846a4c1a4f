/*
 * Checks the game's rules outside any scene: the XML reader, tracked properties and their
 * relations, the sardine pool and the object cache, value animations and their curves, the random
 * pickers, and the event and command managers. Most tests build their objects directly. The pool
 * test goes through Game.start, so it gets a fresh prefs file holding the seeded count. The cache
 * test calls Engine.reset before it makes GameObjects. Tests run one at a time, because the
 * assembly disables parallel runs and SardineDice and the engine are static.
 */
using System;
using System.Collections.Generic;
using Dratetix;
using UnityEngine;
using Xunit;

public class XmlParserRules {
	[Fact]
	public void ChildrenAreReadInOrderAndAttributesIgnored() {
		// The second kitty has an empty name element and no id attribute. The asserts expect its
		// name to read as "" with null children, so a leaf without text still gets a string.
		XNode root = XmlParser.parse("<kitties>\n<kitty id=\"9\"><name>Choco</name><index>0</index></kitty>\n<kitty><name/></kitty>\n</kitties>", "kitties");
		Assert.Equal(2, root.children.Count);
		Assert.Equal("Choco", root.children[0].children[0].content);
		Assert.Equal("", root.children[1].children[0].content);
		Assert.Null(root.children[1].children[0].children);
	}

	[Fact]
	public void ACompactRootKeepsItsFirstEntry() {
		// This is the same data with no line breaks between tags, and both entries must still be
		// found in order.
		XNode root = XmlParser.parse("<kitties><kitty><name>Choco</name></kitty><kitty><name>Vanilla</name></kitty></kitties>", "kitties");
		Assert.Equal(2, root.children.Count);
		Assert.Equal("Choco", root.children[0].children[0].content);
	}

	[Fact]
	public void AnotherRootNameThrows() {
		// The root tag must match the name passed in. A mismatch throws XmlException rather than
		// returning null.
		Assert.Throws<System.Xml.XmlException>(() => XmlParser.parse("<boxes>\n<box/>\n</boxes>", "kitties"));
	}
}

public class PropertyRules {
	[Theory]
	[InlineData(RelationType.LessThan, 4, true)]
	[InlineData(RelationType.LessThan, 5, false)]
	[InlineData(RelationType.LessEqual, 5, true)]
	[InlineData(RelationType.GreaterThan, 5, false)]
	[InlineData(RelationType.GreaterEqual, 5, true)]
	[InlineData(RelationType.Equal, 5, true)]
	[InlineData(RelationType.NotEqual, 5, false)]
	public void IntegerRelations(RelationType rel, int value, bool expected) {
		// Each row compares the stored value with 5. LessThan holds for 4 but not for 5,
		// LessEqual, GreaterEqual and Equal hold at 5, and GreaterThan and NotEqual fail at 5.
		Property p = new Property(PropertyName.Score, 0, false);
		p.update(value, false);
		Assert.Equal(expected, p.satisfies(rel, 5, false));
	}

	[Fact]
	public void BooleansOnlyKnowEqualAndNotEqual() {
		Property p = new Property(PropertyName.PartyHatPurchased, false, true);
		p.update(true);
		Assert.True(p.satisfies(RelationType.Equal, 0, true));
		Assert.False(p.satisfies(RelationType.NotEqual, 0, true));
		// An ordering relation on a boolean property is expected to be false even though the value
		// is true.
		Assert.False(p.satisfies(RelationType.GreaterEqual, 0, true));
	}

	[Fact]
	public void IncrementsAddAndResetGoesBackToTheStart() {
		Property p = new Property(PropertyName.TotalFruitEaten, 3, true);
		p.update(2, true);
		p.update(5, true);
		// The property starts at 3, and the two adding updates give 3 + 2 + 5 = 10, which is 10 /
		// 20 = 0.5 of the target.
		Assert.Equal(0.5f, p.percent(20, false));
		p.reset();
		// Reset returns to the starting 3, giving 3 / 20 = 0.15, compared to three decimals
		// because of float rounding.
		Assert.Equal(0.15f, p.percent(20, false), 3);
	}
}

public class PoolRules {
	[Fact]
	public void SardinesNeverGoBelowZeroAndAreSavedAtOnce() {
		// With 0 seconds no frame runs before the pool is used. The sardine count and the version
		// key are seeded in the prefs.
		Game.start(0, 0.0f, ("sardine", 5), ("version", 10404));
		SardinePool pool = PersistentSingleton<SardinePool>.Instance;
		// The saved count is read before the first change.
		pool.grant(2);
		// 5 + 2 = 7, read back from PlayerPrefs right after the grant.
		Assert.Equal(7, PlayerPrefs.GetInt("sardine"));
		pool.consume(9);
		// 7 - 9 is clamped to 0, not -2.
		Assert.Equal(0, PlayerPrefs.GetInt("sardine"));
		pool.grant(3);
		// 0 + 3 = 3, so the clamp leaves no negative balance behind.
		Assert.Equal(3, PlayerPrefs.GetInt("sardine"));
	}

	[Fact]
	public void TheCacheHandsOutInOrderAndGrowsWhenEmpty() {
		Engine.reset();
		int made = 0;
		SimpleCache cache = new SimpleCache(() => { made++; return new GameObject("item" + made).AddComponent<Accessory>(); }, 3);
		cache.initialize(2);
		ICachable first = cache.fetch();
		ICachable second = cache.fetch();
		Assert.NotSame(first, second);
		cache.fetch();
		// initialize(2) makes two items, and the third fetch finds the cache empty and makes three
		// more, so made is 2 + 3 = 5.
		Assert.Equal(5, made);
		cache.pushBack(first);
		cache.fetch();
		cache.fetch();
		// Two of the three grown items remain. The pushed-back item goes behind them, so it comes
		// out on the third fetch.
		Assert.Same(first, cache.fetch());
	}
}

public class AnimationRules {
	[Fact]
	public void ProgressClampsAtTheEndUnlessLooping() {
		// This animation goes from 0 to 10 over 2 seconds on a straight line, so 1 s gives 5.
		ParamAnimation<float> anim = new ParamAnimation<float>(0, 10, 2, new LinearFloatAnimator());
		Assert.Equal(5.0f, anim.progress(1.0f));
		// 1 + 5 = 6 s passes the end, so the value stops at 10 and the animation is completed.
		Assert.Equal(10.0f, anim.progress(5.0f));
		Assert.True(anim.Completed);
		anim.reset();
		anim.Looping = true;
		// With looping, 1.5 + 1.0 = 2.5 s crosses the 2 s end. That call gives the end value 10,
		// and the next zero-length call shows the 0.5 s overrun carried into the new loop: 0.5 / 2
		// × 10 = 2.5.
		anim.progress(1.5f);
		Assert.Equal(10.0f, anim.progress(1.0f));
		Assert.Equal(2.5f, anim.progress(0.0f), 3);
	}

	[Fact]
	public void CurvesMeetTheirEndPoints() {
		// The power-2 curve at halfway gives 0.5² × 10 = 2.5. The peak curve reaches 10 at the
		// middle and is back at 0 at the end.
		Assert.Equal(2.5f, new PowerFloatAnimator(2).interpolate(0, 10, 0.5f));
		Assert.Equal(10.0f, new PeakFloatAnimator().interpolate(0, 10, 0.5f));
		Assert.Equal(0.0f, new PeakFloatAnimator().interpolate(0, 10, 1.0f));
		Assert.Equal(new Vector3(5, 0, 0), new LinearVector3Animator().interpolate(Vector3.zero, new Vector3(10, 0, 0), 0.5f));
		// The flip gives the end value only at t = 1 and keeps the start value at 0.5.
		Assert.True(new FlipBooleanAnimator().interpolate(false, true, 1.0f));
		Assert.False(new FlipBooleanAnimator().interpolate(false, true, 0.5f));
	}
}

public class DiceRules {
	[Fact]
	public void EarlyScoresAlwaysPickTheSlideBox() {
		for(int i = 0; i < 20; ++i) {
			// The pick is random, so it is repeated 20 times. At 49 it must always be 0, while at
			// 1000 it may be any of 0 to 3.
			Assert.Equal(0, BoxPicker.pick(49));
			Assert.InRange(BoxPicker.pick(1000), 0, 3);
		}
	}

	[Fact]
	public void SardineRollsGrowWithPlatforms() {
		// SardineDice is static, so it is reset before and after to keep other tests' platforms
		// out of the counts.
		SardineDice.reset();
		for(int i = 0; i < 50; ++i) {
			Assert.InRange(SardineDice.roll(0), 3, 9);
		}
		for(int i = 0; i < 8; ++i) {
			SardineDice.addPlatform();
		}
		// After eight platforms, a roll must be at least 11, above the bare range of 3 to 9.
		Assert.True(SardineDice.roll(0) >= 11);
		SardineDice.reset();
	}
}

public class ManagerRules {
	[Fact]
	public void ATimerFiresOnceUntilReset() {
		EventManager events = new EventManager();
		int fired = 0;
		int id = events.register(1.0f, (sender, args) => fired++);
		events.checkTimers(0.6f);
		Assert.Equal(0, fired);
		// The two 0.6 s ticks add up to 1.2 s and pass the 1 s timer, which fires once. The 5 s
		// tick after that does not fire it again.
		events.checkTimers(0.6f);
		events.checkTimers(5.0f);
		Assert.Equal(1, fired);
		// The timer is reset and paused, so the 5 s tick is not counted. After resume, 1 s is
		// enough to fire it a second time.
		events.resetTimer(id);
		events.pauseTimer(id);
		events.checkTimers(5.0f);
		Assert.Equal(1, fired);
		events.resumeTimer(id);
		events.checkTimers(1.0f);
		Assert.Equal(2, fired);
	}

	[Fact]
	public void EventsReachEveryHandlerOnceUntilUnregistered() {
		EventManager events = new EventManager();
		List<object> heard = new List<object>();
		EventManager.EventHandler handler = (sender, args) => heard.Add(args);
		events.register(EventName.GainScore, handler);
		// The same handler is registered twice but hears each event once. LoseCombo has no handler
		// and reaches nobody, and after unregister the 20 is not heard.
		events.register(EventName.GainScore, handler);
		events.trigger(EventName.GainScore, null, 10);
		events.trigger(EventName.LoseCombo);
		events.unregister(EventName.GainScore, handler);
		events.trigger(EventName.GainScore, null, 20);
		Assert.Equal(new List<object> { 10 }, heard);
	}

	[Fact]
	public void ACommandRunsItsLastHandlerAndUnknownOnesAreIgnored() {
		CommandManager commands = new CommandManager();
		string ran = null;
		commands.register(Command.PauseGame, args => ran = "first");
		// The second registration replaces the first. ResumeGame has no handler, so executing it
		// does nothing and throws nothing.
		commands.register(Command.PauseGame, args => ran = "second " + args);
		commands.execute(Command.ResumeGame, null);
		Assert.Null(ran);
		commands.execute(Command.PauseGame, 1);
		Assert.Equal("second 1", ran);
	}
}
