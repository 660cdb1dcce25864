/*
 * Exercises the game's entities on a bare GameState with no running game: targeting, firing
 * cooldowns, the shield, damage and knockback, drops, pickups, turrets and missiles. Time passes
 * through Step.Of steps in milliseconds, so durations and cooldowns are checked just before and
 * just after their ends. FixedRandom pins the chance rolls, 0 for the lucky case and 0.99 for the
 * unlucky one, so a drop or a shot either comes or doesn't. Where movement matters, Update is
 * followed by UpdatePosition, as each alone doesn't move the entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArcadeTowerDefense.Entities;
using Microsoft.Xna.Framework;
using Xunit;

namespace ArcadeTowerDefense.Tests
{
    /// <summary>
    /// The player, enemies, pickups, shield, turrets and missiles.
    /// </summary>
    public class EntityTests
    {
        [Fact]
        public void PlayerFiresPairsOnlyAtTheNearestEnemyWithin300()
        {
            var state = new GameState();
            Player player = state.Player;
            var far = new Enemy(state) { Position = player.Position + new Vector2(301, 0) };
            state.ActiveEntities = new List<Entity> { far };
            // Three updates with only an enemy 301 away leave the cannon unaimed and fire nothing,
            // so 300 is the reach.
            for (int i = 0; i < 3; i++)
                player.Update(Step.Of(32), state);

            Assert.Equal(Vector2.Zero, player.CannonDirection);
            Assert.DoesNotContain(player.Bullets, b => b.IsActive);

            // Of enemies at 200 and at 100, the cannon turns to the one 100 to the left, giving
            // the unit direction (-1, 0).
            var near = new Enemy(state) { Position = player.Position + new Vector2(0, 200) };
            var nearest = new Enemy(state) { Position = player.Position + new Vector2(-100, 0) };
            state.ActiveEntities = new List<Entity> { far, near, nearest };
            int volleys = 0;
            player.OnBulletFired = b => volleys++;
            // Two 32 ms updates fire one volley of two bullets; the second update fires no other
            // volley.
            player.Update(Step.Of(32), state);
            player.Update(Step.Of(32), state);

            Assert.Equal(new Vector2(-1, 0), player.CannonDirection);
            Assert.Equal(1, volleys);
            Assert.Equal(2, player.Bullets.Count(b => b.IsActive));
        }

        [Fact]
        public void ShieldLastsTwoSecondsThenWaitsOutItsCooldown()
        {
            var state = new GameState();
            Player player = state.Player;
            // Reset is called before the shield is used.
            player.Reset();

            // The shield lasts two seconds: it is still up after 1000 ms and down after 2000.
            player.ActivateShield();
            player.Update(Step.Of(1000), state);
            Assert.True(player.Shield.IsActive);
            player.Update(Step.Of(1000), state);
            Assert.False(player.Shield.IsActive);

            // Half a second after the shield ends it can't be raised again; a second after, it
            // can, so the cooldown ends between 500 and 1000 ms.
            player.ActivateShield();
            player.Update(Step.Of(500), state);
            player.ActivateShield();
            Assert.False(player.Shield.IsActive);
            player.Update(Step.Of(500), state);
            player.ActivateShield();
            Assert.True(player.Shield.IsActive);

            // An inactive player can't raise the shield.
            player.Shield.IsActive = false;
            player.IsActive = false;
            player.ActivateShield();
            Assert.False(player.Shield.IsActive);
        }

        [Fact]
        public void AHitDamagesKnocksBackAndTintsTheEnemyRedForOneFrame()
        {
            // The roll at 0.99 is the unlucky case.
            var state = new GameState { Random = new FixedRandom(0.99) };
            Enemy enemy = state.GetStandardEnemy(EntityVariant.A);
            enemy.Position = state.Player.Position + new Vector2(200, 0);
            enemy.State = EntityState.PursuingPlayer;

            // The enemy's own bullet does no damage.
            enemy.HandleCollision(enemy.Bullets.Get());
            Assert.Equal(0, enemy.Damage);

            Bullet shot = state.Player.Bullets.Get();
            // A player's shot 5 px to the right does its DefaultDamage, is used up and knocks the
            // enemy left, giving X velocity -1, with the state set to Damaged.
            shot.Position = enemy.Position + new Vector2(5, 0);
            enemy.HandleCollision(shot);
            Assert.Equal(Bullet.DefaultDamage, enemy.Damage);
            Assert.False(shot.IsActive);
            Assert.Equal(-1, enemy.Velocity.X);
            Assert.Equal(EntityState.Damaged, enemy.State);

            // For one update the enemy is tinted red (green 0) and goes back to pursuit; the
            // update after, green is back at 255.
            enemy.Update(Step.Of(32), state);
            Assert.Equal(0, enemy.RenderColor.G);
            Assert.Equal(EntityState.PursuingPlayer, enemy.State);
            enemy.Update(Step.Of(32), state);
            Assert.Equal(255, enemy.RenderColor.G);
        }

        [Fact]
        public void ADestroyedEnemyReportsAndDropsMoneyAndArcFireByChance()
        {
            // With the roll at 0 the destroyed enemy reports itself, goes inactive, has its damage
            // cleared and drops gold money worth four times MoneyValue along with an arc fire
            // pickup.
            var lucky = new GameState { Random = new FixedRandom(0) };
            Enemy enemy = lucky.GetStandardEnemy(EntityVariant.S);
            Entity reported = null;
            enemy.OnEntityDestroyed = e => reported = e;
            enemy.Damage = enemy.Health;
            enemy.Update(Step.Of(32), lucky);

            Assert.Same(enemy, reported);
            Assert.False(enemy.IsActive);
            Assert.Equal(0, enemy.Damage);
            Money money = Assert.Single(lucky.Entities.OfType<Money>(), m => !(m is ArcFirePowerup));
            Assert.Equal(lucky.DifficultySettings.MoneyValue * 4, money.Value);
            Assert.Equal(Color.Gold, money.RenderColor);
            Assert.Single(lucky.Entities.OfType<ArcFirePowerup>());

            // With the roll at 0.99 no drop is made, so the state holds a single entity.
            var unlucky = new GameState { Random = new FixedRandom(0.99) };
            Enemy other = unlucky.GetStandardEnemy(EntityVariant.A);
            other.Damage = other.Health;
            other.Update(Step.Of(32), unlucky);
            Assert.Single(unlucky.Entities);
        }

        [Fact]
        public void EnemiesCloseOnThePlayerAndFireWhenTheirCooldownAndRollAllow()
        {
            var state = new GameState { Random = new FixedRandom(0) };
            Enemy enemy = state.GetStandardEnemy(EntityVariant.B);
            enemy.Position = state.Player.Position + new Vector2(200, 0);
            var shots = new List<Bullet>();
            enemy.OnBulletFired = shots.Add;

            // The first 32 ms update fires nothing.
            enemy.Update(Step.Of(32), state);
            Assert.Empty(shots);
            // Five two-second rounds of Update and UpdatePosition bring the enemy closer than 198
            // from its start 200 away and give exactly one shot, heading left, toward the player.
            for (int i = 0; i < 5; i++)
            {
                enemy.Update(Step.Of(2000), state);
                enemy.UpdatePosition(Step.Of(2000));
            }

            Assert.True(Vector2.Distance(enemy.Position, state.Player.Position) < 198);
            Bullet shot = Assert.Single(shots);
            Assert.True(shot.Velocity.X < 0);
        }

        [Fact]
        public void PursuitFallsBackToThePathWhenThePlayerIsGone()
        {
            var state = new GameState { Random = new FixedRandom(0.99) };
            Enemy enemy = state.GetStandardEnemy(EntityVariant.A);
            enemy.State = EntityState.PursuingPlayer;
            // With the player inactive, pursuit switches to the node path, starting at
            // PathPointIndex 1.
            state.Player.IsActive = false;

            enemy.Update(Step.Of(32), state);

            Assert.Equal(EntityState.PursuingNodePath, enemy.State);
            Assert.Equal(1, enemy.PathPointIndex);
        }

        [Fact]
        public void ShieldSendsEnemyShotsBackAndLetsFriendlyOnesThrough()
        {
            var state = new GameState();
            Shield shield = state.Player.Shield;
            Bullet shot = new Enemy(state).Bullets.Get();
            shot.Velocity = new Vector2(3, -4);

            // An enemy shot is sent back: its velocity (3, -4) becomes (-3, 4), it now belongs to
            // the player and does ten times DefaultDamage.
            shield.HandleCollision(shot);
            Assert.Equal(new Vector2(-3, 4), shot.Velocity);
            Assert.Same(state.Player, shot.Owner);
            Assert.Equal(Bullet.DefaultDamage * 10, shot.Damage);

            // The shot now belongs to the player, so a second hit leaves it alone, and a turret's
            // shot passes through unchanged.
            shield.HandleCollision(shot);
            Bullet turretShot = new Turret(state).Bullets.Get();
            turretShot.Velocity = new Vector2(3, -4);
            shield.HandleCollision(turretShot);
            Assert.Equal(new Vector2(-3, 4), shot.Velocity);
            Assert.Equal(new Vector2(3, -4), turretShot.Velocity);

            // The shield follows the player on each Update.
            state.Player.Position = new Vector2(10, 20);
            shield.Update(Step.Of(32), state);
            Assert.Equal(state.Player.Position, shield.Position);
        }

        [Fact]
        public void MoneyRaisesTheMultiplierOnceAndDriftsBackIntoTheLevel()
        {
            var state = new GameState();
            Money money = state.GetMoney();
            Entity picked = null;
            state.OnMoneyPickup = m => picked = m;

            // Colliding twice with one money raises the multiplier only once, from 1 to 2, and
            // OnMoneyPickup gets that money.
            money.HandleCollision(state.Player);
            money.HandleCollision(state.Player);
            Assert.Equal(2, state.Player.Multiplier);
            Assert.Same(money, picked);

            // Money below the bottom-left corner and above the top-right drifts back inward in one
            // update and move.
            Money below = state.GetMoney();
            below.Position = new Vector2(-10, 900);
            Money above = state.GetMoney();
            above.Position = new Vector2(2010, 0);
            foreach (Money stray in new[] { below, above })
            {
                stray.Update(Step.Of(32), state);
                stray.UpdatePosition(Step.Of(32));
            }

            Assert.True(below.Position.X > -10 && below.Position.Y < 900);
            Assert.True(above.Position.X < 2010 && above.Position.Y > 0);
        }

        [Fact]
        public void ArcFireIsGrantedToAnActivePlayerOnly()
        {
            var state = new GameState();
            ArcFirePowerup pickup = state.GetArcFirePowerup();

            // An inactive player doesn't take the pickup, so it stays active.
            state.Player.IsActive = false;
            pickup.HandleCollision(state.Player);
            Assert.True(pickup.IsActive);

            state.Player.IsActive = true;
            // An active player uses the pickup up and switches to Arc firing, with the activation
            // length at minus Duration; the multiplier stays at 1.
            pickup.HandleCollision(state.Player);
            Assert.False(pickup.IsActive);
            Assert.Equal(FirePattern.Arc, state.Player.FiringType);
            Assert.Equal(-ArcFirePowerup.Duration, state.Player.ArcFireActivationLength);
            Assert.Equal(1, state.Player.Multiplier);
        }

        [Fact]
        public void TurretFiresAtTheNearestEnemyInRangeFasterWithKills()
        {
            var state = new GameState();
            var turret = new Turret(state) { Position = new Vector2(500, 400) };
            Enemy far = state.GetStandardEnemy(EntityVariant.A);
            far.Position = turret.Position + new Vector2(80, 0);

            // An enemy 80 away is out of range, so the turret stays idle without a target.
            turret.Update(Step.Of(1400), state);
            Assert.Null(turret.TargetEntity);
            Assert.Equal(EntityState.Idle, turret.State);

            Enemy near = state.GetStandardEnemy(EntityVariant.A);
            near.Position = turret.Position + new Vector2(0, 50);
            Enemy nearest = state.GetStandardEnemy(EntityVariant.A);
            nearest.Position = turret.Position + new Vector2(30, 0);
            // Of enemies at 80, 50 and 30, the turret targets the one at 30 and fires one bullet
            // in 1400 ms.
            turret.Update(Step.Of(1400), state);

            Assert.Same(nearest, turret.TargetEntity);
            Assert.Equal(EntityState.Firing, turret.State);
            Assert.Equal(1, turret.Bullets.Count(b => b.IsActive));

            // Kills raise the rate to at most 1.5 shots a second: 1400 ms holds two shots.
            turret.KillCount = 100;
            turret.Update(Step.Of(1400), state);
            // The first bullet is still active, so 1 + 2 = 3.
            Assert.Equal(3, turret.Bullets.Count(b => b.IsActive));
        }

        [Fact]
        public void EnemyContactDisablesATurretForTenSeconds()
        {
            var state = new GameState();
            var turret = new Turret(state);
            // The turret's own bullet doesn't disable it.
            turret.HandleCollision(turret.Bullets[0]);
            Assert.NotEqual(EntityState.Disabled, turret.State);

            turret.HandleCollision(new Enemy(state));
            // After enemy contact the turret is still disabled and grey at 10000 ms, and idle
            // after 1 ms more.
            turret.Update(Step.Of(10000), state);
            Assert.Equal(EntityState.Disabled, turret.State);
            Assert.Equal(Color.Gray, turret.RenderColor);
            turret.Update(Step.Of(1), state);
            Assert.Equal(EntityState.Idle, turret.State);
        }

        [Fact]
        public void MissileTurretLaunchesAMissileEveryFourSecondsAndGrowsItsPool()
        {
            var state = new GameState();
            var turret = new MissileTurret(state) { Position = new Vector2(500, 400) };
            Enemy target = state.GetStandardEnemy(EntityVariant.A);
            target.Position = turret.Position + new Vector2(40, 0);

            // Nothing is launched by 3900 ms; by 4100 one missile is out, aimed at the enemy,
            // owned by the turret and already moving right, toward it.
            turret.Update(Step.Of(3900), state);
            Assert.DoesNotContain(turret.Missiles, m => m.IsActive);
            turret.Update(Step.Of(200), state);
            Missile missile = Assert.Single(turret.Missiles, m => m.IsActive);
            Assert.Same(target, missile.TargetEntity);
            Assert.Same(turret, missile.Owner);
            Assert.True(missile.Position.X > turret.Position.X);

            // With every missile busy, the next launch adds one, making 11, so the pool held ten.
            turret.Missiles.ForEach(m => m.IsActive = true);
            turret.Update(Step.Of(4100), state);
            Assert.Equal(11, turret.Missiles.Count);
        }

        [Fact]
        public void MissileBlastDamagesEnemiesWithinItAndCountsKills()
        {
            var state = new GameState();
            var turret = new MissileTurret(state);
            Entity reported = null;
            turret.OnEntityDestroyed = e => reported = e;
            Missile missile = turret.Missiles[0];
            missile.Owner = turret;
            missile.IsActive = true;
            // The missile's blast reaches the enemy 40 away but not the one 80 away.
            missile.Position = new Vector2(500, 400);
            missile.SplashDamage = 100;
            Enemy hit = state.GetStandardEnemy(EntityVariant.A);
            hit.Position = new Vector2(540, 400);
            Enemy outside = state.GetStandardEnemy(EntityVariant.A);
            outside.Position = new Vector2(580, 400);

            // The hit enemy takes the full 100 splash and is Damaged; the turret's KillCount goes
            // to 1 and OnEntityDestroyed reports the missile; the missile ends inactive with its
            // splash back at DefaultSplashDamage.
            missile.HandleCollision(hit);

            Assert.Equal(100, hit.Damage);
            Assert.Equal(EntityState.Damaged, hit.State);
            Assert.Equal(0, outside.Damage);
            Assert.Equal(1, turret.KillCount);
            Assert.Same(missile, reported);
            Assert.False(missile.IsActive);
            Assert.Equal(Missile.DefaultSplashDamage, missile.SplashDamage);

            missile.IsActive = true;
            // At x 1995 moving 10 right, one update takes the missile off the field and
            // deactivates it.
            missile.Position = new Vector2(1995, 400);
            missile.Velocity = new Vector2(10, 0);
            missile.Update(Step.Of(32), state);
            Assert.False(missile.IsActive);
        }
    }
}
