/*
 * Base game class that owns the root GameObject and the framework's managers, and drives them each
 * frame. InitializeRootObject must run before InitializeManagers, because the managers are built
 * around RootGameObject and the debug sound loads through its content. UpdateManagers and
 * PerformDrawing then run on each update and draw. While the game is suspended it sees a frozen
 * GameTime that moves only by queued single-frame steps, and FrameRate counts only the draws made
 * while it is not suspended.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

namespace TalneTix.GameFramework
{
	public class GameBase : Game
	{
		public InputManager InputManager;
		public Locator Locator;
		public RenderManager RenderManager;
		public GameObject RootGameObject;
		public ScreenManager ScreenManager;
		public GraphicsDeviceManager GraphicsDeviceManager;
		public StorageManager StorageManager;
		public UpdateManager UpdateManager;
		public bool IsSuspended;
		public bool SingleFrameStepQueued;
		public PlayerIndex? PrimaryPlayer = null;
	    public int FrameRate = 60; //start with 60fps and update it in our calculations.

        private SoundEffect m_DebugBlip;
		private GameTime m_SuspendedTime;
        private float m_FrameRateTimer = 0;
        private int m_FrameCounterInternal = 0;

		public GameBase()
		{
			GraphicsDeviceManager = new GraphicsDeviceManager(this);
			GraphicsDeviceManager.DeviceReset += GraphicsDeviceManager_Reset;
		}

		public void DebugBlip()
		{
			// Plays at half volume with no pan, and needs InitializeManagers to have loaded the
			// sound first.
			m_DebugBlip.Play(0.5f, 0.0f, 0.0f);
		}

		public void DebugBlip(float pitch)
		{
			m_DebugBlip.Play(0.5f, pitch, 0.0f);
		}

		/// <summary>
		/// Runs on every device reset and sets point sampling with clamped addressing on sampler
		/// slots 0 to 7.
		/// </summary>
		private void GraphicsDeviceManager_Reset(object sender, System.EventArgs e)
		{
			//Fixes the smeared sprite look (required by the framework)
			GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;
			GraphicsDevice.SamplerStates[1] = SamplerState.PointClamp;
			GraphicsDevice.SamplerStates[2] = SamplerState.PointClamp;
			GraphicsDevice.SamplerStates[3] = SamplerState.PointClamp;
			GraphicsDevice.SamplerStates[4] = SamplerState.PointClamp;
			GraphicsDevice.SamplerStates[5] = SamplerState.PointClamp;
			GraphicsDevice.SamplerStates[6] = SamplerState.PointClamp;
			GraphicsDevice.SamplerStates[7] = SamplerState.PointClamp;
		}

		protected void InitializeGamerServices()
		{

		}

		protected void InitializeManagers()
		{
			InputManager = new InputManager(RootGameObject);
			UpdateManager = new UpdateManager(RootGameObject);
			RenderManager = new RenderManager(RootGameObject);
			ScreenManager = new ScreenManager(RootGameObject);
			StorageManager = new StorageManager(RootGameObject);
            Locator = new Locator(RootGameObject);
            CoroutineManager.Locator = Locator;
			m_DebugBlip = RootGameObject.Content.Load<SoundEffect>("GameFrameworkContent/Audio/DebugBlip");
		}

		protected void InitializeRootObject()
		{
			//Initialize the root GameObject
			RootGameObject = new GameObject("Root");
			RootGameObject.Game = this;

			//Provide it with a content manager component to load content
			ContentManagerComponent contentManagerComponent = new ContentManagerComponent(this);
			RootGameObject.AddComponent(contentManagerComponent);
		}

		protected void UpdateManagers(GameTime gameTime)
		{
			if (IsSuspended)
			{
				if (m_SuspendedTime == null)
				{
					// The first suspended frame freezes the total time at that moment, with zero
					// elapsed time.
					m_SuspendedTime = new GameTime(gameTime.TotalGameTime, TimeSpan.Zero);
				}

				if (SingleFrameStepQueued)
				{
					// A queued step moves the frozen clock forward by one TargetElapsedTime (for
					// example 1/60 s at 60 fps) and reports that as the elapsed time. The request
					// is then cleared, so only one frame advances.
					m_SuspendedTime = new GameTime(m_SuspendedTime.TotalGameTime + TargetElapsedTime, TargetElapsedTime);
					SingleFrameStepQueued = false;
				}
				else
				{
					m_SuspendedTime = new GameTime(m_SuspendedTime.TotalGameTime, TimeSpan.Zero);
				}
				gameTime = m_SuspendedTime;
			}
			else
			{
				// Cleared on resume, so the next suspension freezes the time it starts at.
				m_SuspendedTime = null;
			}

			// Locator.Update runs before the other managers, so any of them that read it see this
			// frame's lists.
			Locator.Update();
			CoroutineManager.Update(gameTime);
			StorageManager.Update(gameTime);
			InputManager.Update(gameTime);
			UpdateManager.Update(gameTime);
			ScreenManager.Update(gameTime);
            m_FrameRateTimer += gameTime.Dt();
            if (m_FrameRateTimer > 1.0f)
            {
                //reduce by 1 second regardless of how many we went over (rather than zero).
                //makes the timer more accurate for rates that don't fall evenly into seconds
                m_FrameRateTimer -= 1.0f;
                // FrameRate becomes the number of draws counted since the last rollover; a timer
                // at 1.02 keeps 0.02 toward the next second.
                FrameRate = m_FrameCounterInternal;
                m_FrameCounterInternal = 0;
            }
		}

		protected void PerformDrawing(GameTime gameTime)
		{
			if (IsSuspended)
			{
				if (m_SuspendedTime != null)
				{
					// Drawing while suspended reuses the frozen time, and these draws are not
					// counted toward FrameRate.
					gameTime = m_SuspendedTime;
				}
			}
            else
            {
                this.m_FrameCounterInternal++;
            }
			RenderManager.Draw(gameTime);
		}

		protected override void Dispose(bool calledByUserCode)
		{
			if (calledByUserCode)
			{
				// The scene tree is disposed only on an explicit Dispose, not from a finalizer.
				RootGameObject.Dispose();
			}

			base.Dispose(calledByUserCode);
		}
	}
}
