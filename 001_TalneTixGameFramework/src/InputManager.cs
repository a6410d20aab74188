/*
 * Polls input once per frame and passes one shared InputContext to every active
 * InputHandlerComponent. Update refreshes the context and the game time on the static
 * InputContext.Empty first. Both therefore stay current even on frames when handlers get nothing
 * because the game is inactive, the guide is open or a storage device is being chosen.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;


namespace TalneTix.GameFramework
{
    public class InputManager
    {        
        public GamePadDeadZone GamePadDeadZoneMode;
        private InputContext m_InputContext;        
        private GameObject m_RootObject;

        public float StickToButtonCustomThreshold
        {
            get
            {
                return m_InputContext.StickToButtonCustomThreshold;
            }
            set
            {
                m_InputContext.StickToButtonCustomThreshold = value;
            }
        }
        public InputContext Context
        {
            get
            {
                return m_InputContext;
            }
        }
        public InputManager(GameObject rootObject)
        {
            m_RootObject = rootObject;
            m_InputContext = new InputContext();

            // Each stick axis gets its own dead zone by default; callers can change this field at
            // any time before the next Update.
            this.GamePadDeadZoneMode = GamePadDeadZone.IndependentAxes;
        }
      
        public void Update(GameTime gameTime)
        {
            this.m_InputContext.Update(gameTime, this.GamePadDeadZoneMode);

            // InputContext.Empty is created lazily on the first Update and is shared statically;
            // only its game time is updated here.
            if (InputContext.Empty == null) InputContext.Empty = new InputContext();
            InputContext.Empty.CurrentGameTime = gameTime;

            // If our game is not active, then don't process the input
            if (!m_RootObject.Game.IsActive || GamerServiceUtilities.GuideVisible() || m_RootObject.Game.StorageManager.IsSelectingDevice)
            {
                return;
            }                        

            // Every handler receives the same context, in the order the locator returns them; a
            // null HandleInput, or a handler made inactive earlier this frame, is skipped.
            List<FrameworkComponent> componentList = m_RootObject.Game.Locator.GetComponents(typeof(InputHandlerComponent));

            for (int i = 0; i < componentList.Count; i++)
            {
                InputHandlerComponent input = (InputHandlerComponent)componentList[i];

                // A handler that deactivates another one later in the list stops it from receiving
                // input this frame.
                if (input.IsActive && input.HandleInput != null) input.HandleInput(m_InputContext);
            }            
        }
       
    }
}
