/*
 * Hands out command objects for scripted sequences. Goto, WaitFrames and WaitSeconds come from
 * static per-type stacks that GiveBack refills, and a new object is built only when its stack is
 * empty. Loop and Stop always return one shared instance each. A reused object has its parameter
 * overwritten on every request, so a command must not be used after it has been given back.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
	public class Command
	{
		private static Stack<GotoCommand> m_GotoPool = new Stack<GotoCommand>();
		private static LoopCommand m_LoopCommand = new LoopCommand();
		private static StopCommand m_StopCommand = new StopCommand();
		private static Stack<WaitFramesCommand> m_WaitFramesPool = new Stack<WaitFramesCommand>();
		private static Stack<WaitSecondsCommand> m_WaitSecondsPool = new Stack<WaitSecondsCommand>();

		/// <summary>
		/// Step is written on both the fresh and the pooled path, so a pooled object never keeps an
		/// old target.
		/// </summary>
		public static GotoCommand Goto(
			int step)
		{
			if (m_GotoPool.Count < 1)
			{
				GotoCommand command = new GotoCommand();
				command.Step = step;
				return command;
			}
			GotoCommand commandFromPool = m_GotoPool.Pop();
			commandFromPool.Step = step;
			return commandFromPool;
		}

		public static LoopCommand Loop()
		{
			return m_LoopCommand;
		}

		public static StopCommand Stop()
		{
			return m_StopCommand;
		}

		public static WaitFramesCommand WaitFrames(
			int frames)
		{
			if (m_WaitFramesPool.Count < 1)
			{
				WaitFramesCommand command = new WaitFramesCommand();
				command.Frames = frames;
				return command;
			}
			WaitFramesCommand commandFromPool = m_WaitFramesPool.Pop();
			commandFromPool.Frames = frames;
			return commandFromPool;
		}

		public static WaitSecondsCommand WaitSeconds(
			float seconds)
		{
			if (m_WaitSecondsPool.Count < 1)
			{
				WaitSecondsCommand command = new WaitSecondsCommand();
				command.Seconds = seconds;
				return command;
			}
			WaitSecondsCommand commandFromPool = m_WaitSecondsPool.Pop();
			commandFromPool.Seconds = seconds;
			return commandFromPool;
		}

		/// <summary>
		/// Matches by runtime type; Loop and Stop match none of the checks and are not pooled.
		/// Giving the same object back twice pushes it twice, so two later requests would receive
		/// the same instance.
		/// </summary>
		internal static void GiveBack<T>(
			T command)
			where T : Command
		{
			if (command is GotoCommand)
			{
				m_GotoPool.Push(command as GotoCommand);
			}

			if (command is WaitSecondsCommand)
			{
				m_WaitSecondsPool.Push(command as WaitSecondsCommand);
			}

			if (command is WaitFramesCommand)
			{
				m_WaitFramesPool.Push(command as WaitFramesCommand);
			}
		}

	}
}
