/*
 * A menu entry: its label, a focus flag and the action to run.
 */
using System;

namespace ArcadeTowerDefense
{
	public class MenuItem
	{
		public bool HasFocus;
		public string Text;
		public Action Action;
	}
}
