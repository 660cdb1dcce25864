using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ArcadeTowerDefense.Audio;
using ArcadeTowerDefense.Components.Video;
using ArcadeTowerDefense.Entities;
using ArcadeTowerDefense.Input;
using ArcadeTowerDefense.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;
using Sensors = Microsoft.Devices.Sensors;

namespace ArcadeTowerDefense.Tests
{
    /// <summary>
    /// Menus, control schemes, sprites, effects, messages and audio. Components are made on the
    /// running game, as they need one.
    /// </summary>
    [Collection("game")]
    public class ComponentTests
    {
        /// <summary>
        /// Shared by every test in the "game" collection, which xUnit runs one at a time, so one
        /// test's changes to the game or to the static Tilt don't overlap another's.
        /// </summary>
        private readonly GameRun run = GameRun.Shared;

        /// <summary>
        /// Each item adds its own text to activated when it fires, so a test can read back which
        /// items fired and in what order.
        /// </summary>
        private static Menu MenuOf(List<string> activated, params string[] texts)
        {
            var menu = new Menu();
            foreach (string text in texts)
                menu.MenuItems.Add(new MenuItem { Text = text, Action = () => activated.Add(text) });
            return menu;
        }

        [Fact]
        public void MenuFocusStaysWithinItsItemsAndActivatesTheFocusedOne()
        {
            var activated = new List<string>();
            Menu menu = MenuOf(activated, "a", "b");

            // MoveUp on the first item and MoveDown past the last stay inside the menu: up, down,
            // down ends on b (index 1), and up twice from b stops on a, so the activations read b
            // then a.
            menu.MoveUp();
            menu.MoveDown();
            menu.MoveDown();
            Assert.True(menu.MenuItems[1].HasFocus);
            Assert.False(menu.MenuItems[0].HasFocus);
            menu.Activate();
            menu.MoveUp();
            menu.MoveUp();
            menu.Activate();

            Assert.Equal(new[] { "b", "a" }, activated);
        }

        [Fact]
        public void MenuManagerStacksMenusAndPopsBackToTheLastOne()
        {
            var activated = new List<string>();
            Menu first = MenuOf(activated, "a", "b");
            Menu second = MenuOf(activated, "c");
            var manager = new MenuManagerComponent(run.Game, null);

            // Push gives the new menu's first item focus; MoveDown then moves first's focus to b
            // before second covers it.
            manager.Push(first);
            Assert.True(first.MenuItems[0].HasFocus);
            manager.MoveDown();
            manager.Push(second);
            // Activate reaches only the top menu, so c fires; Pop returns the menu now on top, and
            // b still has the focus it had before second was pushed.
            manager.Activate();
            Assert.Same(first, manager.Pop());
            manager.Activate();
            // Popping the last menu returns null, and Activate with no menu left fires nothing, so
            // the list ends at c, b.
            Assert.Null(manager.Pop());
            manager.Activate();

            Assert.Equal(new[] { "c", "b" }, activated);
        }

        [Fact]
        public void CalibrationTakesTheRestingTiltAsLevelUnlessItIsFarOver()
        {
            try
            {
                var readings = new List<Vector3>();
                // The resting tilt (0.3, 0.2, -0.9) becomes level, so the first reading is zero;
                // tilting X to 0.5 then reads 0.5 - 0.3 = 0.2, compared to four places because
                // float subtraction is not exact.
                Sensors.Accelerometer.Tilt = new Vector3(0.3f, 0.2f, -0.9f);
                ControlScheme scheme = new ControlScheme().Calibrate().On(Controls.Accelerometer, readings.Add);
                scheme.Update();
                Sensors.Accelerometer.Tilt = new Vector3(0.5f, 0.2f, -0.9f);
                scheme.Update();

                Assert.Equal(Vector3.Zero, readings[0]);
                Assert.Equal(0.2f, readings[1].X, 4);

                // (0.8, 0, -0.6) is far over, so calibration keeps no offset and the raw reading
                // comes through unchanged.
                Sensors.Accelerometer.Tilt = new Vector3(0.8f, 0, -0.6f);
                var steep = new List<Vector3>();
                new ControlScheme().Calibrate().On(Controls.Accelerometer, steep.Add).Update();
                Assert.Equal(new Vector3(0.8f, 0, -0.6f), steep[0]);

                bool thumbstick = false;
                // A LeftThumbstick handler is not called by this Update.
                new ControlScheme().On(Controls.LeftThumbstick, v => thumbstick = true).Update();
                Assert.False(thumbstick);
            }
            finally
            {
                // Tilt is static and read by every Accelerometer, so it is cleared even when an
                // assert above fails.
                Sensors.Accelerometer.Tilt = null;
            }
        }

        /// <summary>
        /// Counts Update calls so the manager test can see which scheme it drives; Calibrate is not
        /// used.
        /// </summary>
        private class CountingScheme : IControlScheme
        {
            public int Updates;

            public void Update() => Updates++;

            public ControlScheme Calibrate() => null;
        }

        [Fact]
        public void ControlSchemeManagerUpdatesTheTopSchemeAndPopsBackToTheOneBelow()
        {
            var manager = new ControlSchemeManagerComponent(run.Game);
            var first = new CountingScheme();
            var second = new CountingScheme();

            // Update with nothing pushed must not throw. With two pushed only second, the top, is
            // updated; after one Pop only first is; after the second Pop neither is, so each count
            // ends at 1.
            manager.Update(Step.Of(32));
            manager.Push(first);
            manager.Push(second);
            manager.Update(Step.Of(32));
            manager.Pop();
            manager.Update(Step.Of(32));
            manager.Pop();
            manager.Update(Step.Of(32));

            Assert.Equal(1, first.Updates);
            Assert.Equal(1, second.Updates);
        }

        [Fact]
        public void SpriteStepsAlongItsRowsBackToTheStartAndStopsAtItsDuration()
        {
            // Four 25x25 frames in a 100x50 sheet, 100 ms each, one second in all, moving 2 px on
            // each Update.
            var sprite = new AnimatedSprite
            {
                FrameBoundary = new Rectangle(0, 0, 100, 50),
                FrameDimensions = new Rectangle(0, 0, 25, 25),
                CurrentFrame = new Rectangle(0, 0, 25, 25),
                FrameCount = 4,
                FrameUpdateInterval = TimeSpan.FromMilliseconds(100),
                AnimationDuration = TimeSpan.FromSeconds(1),
                UseFadeout = false,
                IsLooping = true,
                Velocity = new Vector2(2, 0)
            };
            sprite.Play();

            // One 100 ms step advances to the second frame at x 25 and moves the sprite by its
            // velocity once.
            sprite.Update(Step.Of(100));
            Assert.Equal(new Rectangle(25, 0, 25, 25), sprite.CurrentFrame);
            Assert.Equal(new Vector2(2, 0), sprite.Position);
            // Four steps in all take the index 0, 1, 2, 3 and, with FrameCount 4, back to 0 at x
            // 0.
            for (int i = 0; i < 3; i++)
                sprite.Update(Step.Of(100));
            Assert.Equal(new Rectangle(0, 0, 25, 25), sprite.CurrentFrame);
            Assert.Equal(0, sprite.CurrentFrameIndex);

            // 400 ms have passed; 600 more reach the one-second AnimationDuration, and the sprite
            // stops there although it loops.
            sprite.Update(Step.Of(600));
            Assert.False(sprite.IsPlaying);

            // Left with its defaults this sprite fades over its duration: 250 ms of 1 s leaves
            // about 0.75 × 255 = 191, so alpha is checked within 190 to 192 to allow rounding.
            var fading = new AnimatedSprite { AnimationDuration = TimeSpan.FromSeconds(1) };
            fading.Play();
            fading.Update(Step.Of(250));
            Assert.InRange(fading.RenderColor.A, 190, 192);
        }

        private static IList Pool(ExploderComponent exploder, string name)
        {
            return (IList)typeof(ExploderComponent).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(exploder);
        }

        /// <summary>
        /// The effect's type is not named here, so its public IsPlaying field is read by
        /// reflection.
        /// </summary>
        private static bool Playing(object effect)
        {
            return (bool)effect.GetType().GetField("IsPlaying").GetValue(effect);
        }

        [Fact]
        public void ExplosionsPlayOutAndTheirSlotsAreReused()
        {
            run.OnGame(() =>
            {
                var exploder = new ExploderComponent(run.Game, null);
                // TextOnly adds one text effect and nothing else; a full explosion adds another
                // text, three to six sprites and one flash.
                exploder.Explode(new Vector2(100, 100), "10", ExplodeArgs.TextOnly);
                Assert.Single(Pool(exploder, "texts"));
                Assert.Empty(Pool(exploder, "sprites"));

                exploder.Explode(new Vector2(100, 100), "20");
                Assert.Equal(2, Pool(exploder, "texts").Count);
                Assert.InRange(Pool(exploder, "sprites").Count, 3, 6);
                Assert.Single(Pool(exploder, "flashes"));

                // 800 ms plays every effect in all three pools out.
                exploder.Update(Step.Of(800));
                foreach (string pool in new[] { "texts", "sprites", "flashes" })
                    foreach (object effect in Pool(exploder, pool))
                        Assert.False(Playing(effect));

                // The new text reuses a stopped slot, so the pool stays at two and slot 0 plays
                // again.
                exploder.Explode(new Vector2(100, 100), "30", ExplodeArgs.TextOnly);
                Assert.Equal(2, Pool(exploder, "texts").Count);
                Assert.True(Playing(Pool(exploder, "texts")[0]));

                // Far off the field an effect is stopped at once.
                exploder.Explode(new Vector2(5000, 0), "40", ExplodeArgs.TextOnly);
                // The text at x 5000 takes slot 1, and a 1 ms update already stops it.
                exploder.Update(Step.Of(1));
                Assert.False(Playing(Pool(exploder, "texts")[1]));
            });
        }

        [Fact]
        public void BlockingMessagesFromTheSceneArePulledOnceAndPauseIt()
        {
            run.OnGame(() =>
            {
                var scene = new SceneManagerComponent(run.Game, null, null, null) { GameState = new GameState() };
                var queue = new MessageQueueComponent(run.Game, scene, null, null, null, null, Rectangle.Empty);
                // QueueMessage with MessageDeliveryType.Unknown throws.
                Assert.Throws<InvalidOperationException>(() => queue.QueueMessage(new GameMessage("?"), MessageDeliveryType.Unknown));

                // The queue's next Update takes the message off the active scene and pauses the
                // scene.
                scene.GameState.ActiveScene.Messages.Add(new GameMessage("wave one"));
                queue.Update(Step.Of(32));
                Assert.Empty(scene.GameState.ActiveScene.Messages);
                Assert.True(scene.GameState.IsPaused);

                // Queued directly, the second message keeps the scene paused; Unpause ends the
                // test with it running.
                queue.QueueMessage(new GameMessage("wave two"));
                queue.Update(Step.Of(32));
                Assert.True(scene.GameState.IsPaused);
                scene.Unpause();
            });
        }

        [Fact]
        public void NotePoolsPlayTheirOwnNotesAndTheDirectorNeedsOneToRegisterATurret()
        {
            // Get throws on an empty pool; with one note it returns that same instance.
            var pool = new NotePool();
            Assert.Throws<ArgumentOutOfRangeException>(() => pool.Get());
            // Content is loaded through run.OnGame.
            SoundEffect note = run.OnGame(() => run.Game.Content.Load<SoundEffect>("Sounds/GF Power up"));
            pool.Notes.Add(note);
            Assert.Same(note, pool.Get());

            var director = new AudioDirector(run.Game);
            var turret = new Turret(new GameState());
            // With no note pools yet, RegisterTurret throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => director.RegisterTurret(turret));

            // Once unregistered, a firing turret is left alone.
            director.UnregisterTurret(turret);
            // Update and CycleAudio run with a firing turret that is no longer registered and must
            // not throw.
            turret.State = EntityState.Firing;
            director.Update(Step.Of(32));
            director.CycleAudio();

            // A turret that was inactive when the pools were cycled still sounds once it is back.
            var pools = (List<NotePool>)typeof(AudioDirector).GetField("NotePools", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(director);
            pools.Add(pool);
            director.RegisterTurret(turret);
            // CycleAudio runs while the turret is inactive; the final Update, after it is active
            // again, must go through without throwing.
            turret.IsActive = false;
            director.CycleAudio();
            turret.IsActive = true;
            run.OnGame(() => director.Update(Step.Of(32)));
        }
    }
}
