using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using ArcadeTowerDefense.Entities;
using Microsoft.Xna.Framework.Audio;
using Extensions=ArcadeTowerDefense.Extensions;

namespace ArcadeTowerDefense.Audio {
	/// <summary>
	/// Hold onto Note Pools.  You can pass it a Turret instance, and it'll play a sound associated with that turret
	/// whenever the turret fires.
	/// </summary>
	public class AudioDirector : GameComponent, IAudioDirector {
		/// <summary>
		/// Gives each registered turret a random note pool and plays one of its notes on each
		/// update it is firing.
		/// </summary>
		Random random;
		List<NotePool> NotePools;
		Dictionary<Turret, NotePool> EntityLookup;
		List<Turret> Entities;

		public AudioDirector (Game game) : base(game) {
			random = new Random ();
			NotePools = new List<NotePool> ();
			EntityLookup = new Dictionary<Turret, NotePool> ();
			Entities = new List <Turret>();
		}

		public override void Initialize ()
		{
			base.Initialize ();
		}

		public override void Update (GameTime gameTime)
		{
			for(int i = 0; i < Entities.Count; i++)
			{
				PlayTurretSoundIfActive (Entities [i]);
			}
		}

		/// <summary>
		/// Reassigns a random pool to every registered turret, active or not, so each keeps an
		/// entry.
		/// </summary>
		public void CycleAudio ()
		{
			EntityLookup.Clear ();
			foreach (var turret in Entities) {
				if (!EntityLookup.ContainsKey (turret)) {
					var index = random.Next (0, NotePools.Count);
					EntityLookup.Add (turret, NotePools [index]);
				}
			}
		}

		/// <summary>
		/// Registers a turret to receive Hit/Miss sounds
		/// </summary>
		/// <param name="t">The turret to register.</param>
		public void RegisterTurret(Turret t)
		{
			// The list has no duplicate check, so registering a turret twice makes it sound twice
			// per update.
			Entities.Add (t);
			// Requires at least one note pool; with none, indexing the empty list throws.
			var index = random.Next (0, NotePools.Count);
			if (!EntityLookup.ContainsKey (t)) {
				EntityLookup.Add (t, NotePools [index]);
			}
		}

		/// <summary>
		/// Unregisters a turret to receive Hit/Miss sounds
		/// </summary>
		/// <param name="t"></param>
		public void UnregisterTurret(Turret t)
		{
			if(Entities.Contains(t))
			{
				Entities.Remove (t);
			}
			if(EntityLookup.ContainsKey (t))
			{
				EntityLookup.Remove (t);
			}
		}

		private void PlayTurretSoundIfActive (Turret t)
		{
			// A pool is picked afresh after each note, so one turret's sound changes shot to shot.
			if (t.State == EntityState.Firing && t.IsActive) {
				// Throws if the turret has no pool entry.
				EntityLookup [t].Get ().Play ();
				EntityLookup.Remove (t);
				var index = random.Next (0, NotePools.Count);
				EntityLookup.Add (t, NotePools [index]);
			}
		}
	}
}
