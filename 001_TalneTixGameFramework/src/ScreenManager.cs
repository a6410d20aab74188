using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework
{
   /// <summary>
   /// A manager for organizing game screens into either a foreground or background state,
   /// transitioning them on or off, or popping them up and off for dialog boxes or other UI
   /// elements.
   /// </summary>
   public class ScreenManager
   {
      /// <summary>
      /// The root object for screens in this manager. This object should be added to your game's
      /// root object. All screens created by this manager will be added as children of this
      /// object.
      /// </summary>
      public GameObject Screens;

      /// <summary>
      /// The root object for pop-up screens in this manager. Add this object to your game to make
      /// it so that these screens are rendered on top of all non-popup screens.
      /// </summary>
      public GameObject Popups;

      /// <summary>
      /// The root object for fade to black layers when transitioning between screens.
      /// </summary>
      public FadeLayer FadeLayer;

      /// <summary>
      /// The root object for inactive screens. This object has a renderable component, which is
      /// disabled, is update-able and has an input handler, all of which are disabled.
      /// </summary>
      public GameObject InactiveScreens;

      /// <summary>
      /// A queue of actions that occur at the start of blank frames during transitions.
      /// </summary>
      public Queue<System.Action> BetweenTransitionActionQueue;

      /// <summary>
      /// Creates an instance of the screen manager and specifies the parent of the screens created,
      /// managed and transitioned by it.
      /// </summary>
      /// <param name="parentObject">The object that should contain the screens being managed
      /// by this manager.</param>
      public ScreenManager (GameObject parentObject)
      {
         // All four roots share the same parent, so the order they are added fixes their order
         // among its children.
         Screens = new GameObject ("ScreensRoot", parentObject);
         Popups = new GameObject ("PopupsRoot", parentObject);
         // The fade layer is created after Popups, placing it later among the parent's children.
         FadeLayer = new FadeLayer (parentObject);
         
         // Inactive screens remain in the hierarchy, but their disabled components shut off
         // drawing, updates and input.
         InactiveScreens = new GameObject ("InactiveScreensRoot", parentObject);
         InactiveScreens.AddComponent (new RenderableComponent() { Visible = false });
         InactiveScreens.AddComponent (new UpdateableComponent() { IsActive = false});
         InactiveScreens.AddComponent (new InputHandlerComponent() { IsActive = false});

         // Actions queued here run only when a transition frees up a screen slot.
         BetweenTransitionActionQueue = new Queue<Action>();
      }
      
      
      /// <summary>
      /// Transitions a popup screen off.
      /// </summary>
      /// <param name="screen">The screen to transition off.</param>
      public void TransitionPopupOff (GameObject screen)
      {
         // The screen must have a GameScreenComponent, or this throws. The popup is removed later
         // by Update once it reaches Off.
         GameScreenComponent screenComponent = screen.Find <GameScreenComponent>();
         screenComponent.TransitionState = ScreenTransitionState.TransitioningOff;
      }

      /// <summary>
      /// Transitions a screen on top of all other screens for popups.
      /// </summary>
      /// <param name="screen">The screen to transition on.</param>
      public void TransitionPopupOn (GameObject screen)
      {
         // If transitioning from a non-popup to a popup, move the screen object to the popup-root
         if (screen.Parent != Popups)
         {
            // Assumes the screen already has a parent; the move takes place before the transition
            // begins.
            screen.Parent.Remove (screen);
            Popups.Add (screen);
         }

         // Start transitioning the screen on
         GameScreenComponent screenComponent = screen.Find <GameScreenComponent>();
         // Restarting from zero replays the whole fade-in even when the popup is already visible.
         screenComponent.TransitionPosition = 0;
         screenComponent.TransitionState = ScreenTransitionState.TransitioningOn;
      }

      /// <summary>
      /// Transitions to a new screen from the previous screen.
      /// </summary>
      /// <param name="screen">The new screen to transition to.</param>
      public void TransitionTo (GameObject screen)
      {
         // If there at least two screens
         if (Screens.Children.Count > 1)
         {
            // A screen not yet among the children returns -1 and is not moved here.
            int index = Screens.Children.IndexOf (screen);

            if (index > 0)
            {
               // If the current screen is not first, pull it out and put it first
               Screens.Children.RemoveAt (index);
               // The new screen moves to index 0, and every other child is transitioned off below.
               Screens.Children.Insert (0, screen);
            }
         }
         else
         {
            // Since there is now only one screen, we are now between transitions and the
            // between transition actions should be performed. This is important when doing
            // a render to a single target and then blending that to the screen.
            RunBetweenTransitionActions ();
         }

         // Start transitioning the screen on
         GameScreenComponent screenComponent = screen.Find <GameScreenComponent>();
         // The transition restarts at zero for the new screen.
         screenComponent.TransitionPosition = 0;
         screenComponent.TransitionState = ScreenTransitionState.TransitioningOn;

         // Make sure the first screen has a renderable component, creating one if it
         // currently lacks one.
         RenderableComponent topRenderable = Screens.Children[0].Find <RenderableComponent>();
         // The index-0 child must be able to render; a renderable is created when it has none.
         if (topRenderable == null)
         {
            topRenderable = new RenderableComponent();
            // Update needs a renderable on every screen, as it sets Visible without a null check.
            Screens.Children[0].AddComponent (topRenderable);
         }

         // Transition off all screens after it
         for (int i = 1; i < Screens.Children.Count; i++)
         {
            // Every screen other than the first begins fading out together.
            GameScreenComponent oldScreen = Screens.Children[i].Find <GameScreenComponent>();
            oldScreen.TransitionState = ScreenTransitionState.TransitioningOff;
         }
      }

      /// <summary>
      /// Update the screens in this manager.
      /// </summary>
      /// <param name="gameTime">Standard game time parameter</param>
      public void Update (GameTime gameTime)
      {
         // Sanity check
         if (Screens.Children.Count < 1)
            return;

         // Only the last child is animated, so a screen waiting at index 0 holds its state until
         // the others are removed.
         float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
         // Every screen child must have a GameScreenComponent, or this throws.
         GameScreenComponent screenComponent = Screens.Children[Screens.Children.Count - 1].Find<GameScreenComponent>();
         if (screenComponent.TransitionState == ScreenTransitionState.TransitioningOn)
         {
            // A TransitionOnTime of zero gives infinity, which jumps straight to On.
            screenComponent.TransitionPosition += seconds / screenComponent.TransitionOnTime;
            if (screenComponent.TransitionPosition >= 1)
            {
               // Clamped to 1 so that overshoot does not carry into the next transition.
               screenComponent.TransitionPosition = 1;
               screenComponent.TransitionState = ScreenTransitionState.On;
            }
         }
         else if (screenComponent.TransitionState == ScreenTransitionState.TransitioningOff)
         {
            screenComponent.TransitionPosition -= seconds / screenComponent.TransitionOffTime;
            if (screenComponent.TransitionPosition <= 0)
            {
               screenComponent.TransitionPosition = 0;
               screenComponent.TransitionState = ScreenTransitionState.Off;
            }
         }

         // If the screen is off, run the between transition actions and remove the screen
         // object from its parent object, disposing it so that things are cleaned-up 
         // (particularly important on the XBOX 360).
         if (screenComponent.TransitionState == ScreenTransitionState.Off)
         {
            // Queued actions run before removal, while the screen leaving is still attached.
            RunBetweenTransitionActions();
            // Removing the last child makes the next screen down the one animated on the following
            // frame.
            RemoveScreen(screenComponent);
         }

         // Update the popup-screens, timing their transitions and disposing of them when they're
         // off.
         for (int popupIndex = 0; popupIndex < Popups.Children.Count; popupIndex++)
         {
            // Each popup is timed on its own, unlike the screens, where only the last is.
            GameScreenComponent currentScreenComponent = Popups.Children[popupIndex].Find<GameScreenComponent>();
            if (currentScreenComponent.TransitionState != ScreenTransitionState.On)
            {
               if (currentScreenComponent.TransitionState == ScreenTransitionState.TransitioningOn)
               {
                  currentScreenComponent.TransitionPosition += seconds / currentScreenComponent.TransitionOnTime;
                  if (currentScreenComponent.TransitionPosition >= 1)
                  {
                     currentScreenComponent.TransitionPosition = 1;
                     currentScreenComponent.TransitionState = ScreenTransitionState.On;
                  }
               }
               else if (currentScreenComponent.TransitionState == ScreenTransitionState.TransitioningOff)
               {
                  currentScreenComponent.TransitionPosition -= seconds / currentScreenComponent.TransitionOffTime;
                  if (currentScreenComponent.TransitionPosition <= 0)
                  {
                     currentScreenComponent.TransitionPosition = 0;
                     currentScreenComponent.TransitionState = ScreenTransitionState.Off;
                  }
               }
            }
            // A popup that reaches Off in this frame is removed in this same frame.
            if (currentScreenComponent.TransitionState == ScreenTransitionState.Off)
            {
               // Removing an item while iterating forward shifts the next popup into the current
               // index, so the index steps back to time that popup this frame too.
               RemoveScreen(currentScreenComponent);
               popupIndex--;
            }
         }

         // Update screen IsOnTop and render visibility status
         GameScreenComponent topNonPopup = null;
         // Only the last screen is visible; every screen beneath it is hidden from rendering.
         for (int i = 0; i < Screens.Children.Count; i++)
         {
            // Get the screen component
            GameScreenComponent currentScreen = Screens.Children[i].Find<GameScreenComponent>();

            // Update the IsOnTop flag and render visibility status
            if (i == Screens.Children.Count - 1)
            {
               currentScreen.IsOnTop = true;
               topNonPopup = currentScreen;
               // Each screen needs a RenderableComponent here, since no null check is made.
               currentScreen.Owner.Find<RenderableComponent>().Visible = true;
            }
            else
            {
               currentScreen.IsOnTop = false;
               currentScreen.Owner.Find<RenderableComponent>().Visible = false;
            }
         }

         // Any popup, even one fading out, takes the top flag from the screens.
         if (Popups.Children.Count > 0 && topNonPopup != null)
         {
            topNonPopup.IsOnTop = false;            
         }

         // Iterate through all the popups and update their IsOnTop status only.
         for (int i = 0; i < Popups.Children.Count; i++)
         {
            GameScreenComponent currentScreen = Popups.Children[i].Find<GameScreenComponent>();
            if (i == Popups.Children.Count - 1)
            {
               // Only the last popup counts as on top.
               currentScreen.IsOnTop = true;
            }
            else
            {
               currentScreen.IsOnTop = false;
            }
         }
      }

      /// <summary>
      /// Runs all actions in the between transition action queue.
      /// </summary>
      private void RunBetweenTransitionActions ()
      {
         // Actions queued while the queue is running are carried out in the same pass.
         while (BetweenTransitionActionQueue.Count > 0)
         {
            System.Action betweenTransitionAction = BetweenTransitionActionQueue.Dequeue();
            // Null entries are skipped rather than raising an exception.
            if (betweenTransitionAction != null)
            {
               betweenTransitionAction();
            }
         }
      }

      /// <summary>
      /// Removes the screen from the screens root or the popups root and disposes it unless
      /// the screen component requests that it be preserved on removal, in which case it is
      /// moved to the inactive screens root.
      /// </summary>
      /// <param name="screen">The screen component of the game object to remove.</param>
      private void RemoveScreen (GameScreenComponent screen)
      {
         // Preserved screens keep their state in the inactive root and can be added back later.
         if (screen.PreserveOnRemoval)
         {
            screen.Owner.Parent.Remove (screen.Owner);
            InactiveScreens.Add (screen.Owner);
         }
         else
         {
            screen.Owner.Parent.Remove (screen.Owner);
            // Removed first, so that the disposed object is no longer in the hierarchy.
            screen.Owner.Dispose ();
         }
      }
   }
}
