/*
 * Keeps sound effects and returns a randomly picked one on each Get call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;

namespace ArcadeTowerDefense.Audio
{
	public class NotePool
	{

		Random random;
		public List <SoundEffect> Notes;

		public NotePool ()
		{
			random = new Random ();
			Notes = new List<SoundEffect> ();
		}

		public SoundEffect Get ()
		{
			// An empty list makes Next return 0, so indexing throws.
			var index = random.Next (0, Notes.Count);

			return Notes [index];
		}
	}
}
