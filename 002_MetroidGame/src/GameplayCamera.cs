/*
 * Moves the 2D gameplay camera each frame and manages what is live around it: the lighting, which
 * rooms are in the world and which enemies are active. OnUpdate first blends the directional light
 * between the camera's room and its neighbour. When the player crosses into another corridor, it
 * empties the world to the two rooms involved, repositions the player, disables input and eases
 * the camera into the new room over half a second, closing the end door on the way. Otherwise it
 * follows the player, clamps at corridor ends, rebuilds the world's room set around the camera,
 * and switches enemies flagged PreventBunching off past deactivation boundaries and back on when
 * they near the view. Player and World must be set before the first update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using TalneTix.GameFramework;

namespace MetroidGame
{
    public class GameplayCamera : GameObject
    {
        public Camera2dComponent CameraComponent;
        public Player Player;
        public World World;
        /// <summary>
        /// This is set from outside. A positive value makes the look offset add to TopLeft.Y, but
        /// only in vertical scrolling.
        /// </summary>
        public int VerticalLookInput;
        public ScrollingType ScrollingMode = ScrollingType.Horizontal;

        /// <summary>
        /// The camera TopLeft that a corridor transition eases toward: the new room's top-left,
        /// moved half a tile down.
        /// </summary>
        private Vector2 m_TransitionEndPos;
        private const float ROOM_SWAP_THRESHOLD = 1.3f;
        private const float TRANSITION_VERTICAL_SNAP_TIME = 0.5f;
        private const float TRANSITION_SCROLL_TIME = 0.5f;
        private const float DOOR_CLOSE_TIME = 0.4f;
        private const float VERTICAL_LOOK_VELOCITY = 380;
        private const float VERTICAL_LOOK_DISTANCE = 192;
        private const float DEACTIVATION_EDGE_MARGIN = 16;
        private const float DEACTIVATION_ON_CAMERA_MARGIN = 32;
        private const float DEACTIVATION_BOUNDARY_INCREMENT = 80;

        /// <summary>
        /// Seconds into the current corridor transition. MaxValue keeps the transition branch off
        /// until a corridor change sets it to 0; that branch then runs while the timer is at most
        /// TRANSITION_VERTICAL_SNAP_TIME.
        /// </summary>
        private float m_TransitionScrollTimer = float.MaxValue;
        /// <summary>
        /// The room the player was in at the end of the last full update. It is null before the
        /// first one, so the first frame never starts a transition.
        /// </summary>
        private Room m_LastRoom;
        /// <summary>
        /// Camera TopLeft after the last full follow update; a transition starts easing from here.
        /// </summary>
        private Vector2 m_LastTopLeft;
        /// <summary>
        /// Rooms added to the world this frame. m_NewlyDeactivatedRooms first serves as the
        /// snapshot of rooms taken before the rebuild, and is then pruned down to the rooms that
        /// were dropped.
        /// </summary>
        private List<Room> m_NewlyActivatedRooms = new List<Room>();
        private List<Room> m_NewlyDeactivatedRooms = new List<Room>();
        private List<Room> m_ActiveRooms = new List<Room>();
        private PhysicsSpace2d m_Space;
        private GameStateComponent m_GameState;
        private DynamicInterpolator m_VerticalLookInterpolator;
        
        /// <summary>
        /// Enemies switched off for lying past a deactivation boundary. They are kept per side so
        /// that each side can be woken as a group.
        /// </summary>
        private List<Enemy> m_InactiveEnemiesTopLeft = new List<Enemy>();
        private List<Enemy> m_InactiveEnemiesBottomRight = new List<Enemy>();

        /// <summary>
        /// Positions on the scrolling axis (X when horizontal, Y when vertical) beyond which
        /// enemies flagged PreventBunching are switched off. They are rebuilt from the outermost
        /// active rooms whenever the active set changes.
        /// </summary>
        private float m_DeactivationBoundaryTopLeft;
        private float m_DeactivationBoundaryBottomRight;

        public GameplayCamera(GameObject parent)
            : base(parent)
        {
            AddComponent(new UpdateableComponent(OnUpdate));

            // The view is 24 by 14 tiles, the same tile count as the back buffer chosen in
            // GameMain. It starts half a tile down, the same Y offset the follow code keeps.
            CameraComponent = new Camera2dComponent
                                  {
                                      Size = new Vector2(
                                          24 * Tile.SIZE.X,
                                          14 * Tile.SIZE.Y),
                                      TopLeft = new Vector2(0, Tile.SIZE.Y / 2)
                                  };
            AddComponent(CameraComponent);

            m_VerticalLookInterpolator = new DynamicInterpolator(this)
                                             {
                                                 ReferenceVelocity = VERTICAL_LOOK_VELOCITY,
                                                 ReferenceDistance = VERTICAL_LOOK_DISTANCE
                                             };

            m_GameState = this.GameState();
        }

        private void OnUpdate(GameTime gameTime)
        {
            float frameTime = gameTime.Dt();

            Room neighbour;
            float closenessToNeighbour;

            // blendwise
            Room room = World.GetRoomFromPixel(CameraComponent.Center);
            if (room != null)
            {
                // While a transition is easing, the horizontal blend is used even in vertical
                // mode.
                if (ScrollingMode == ScrollingType.Horizontal || m_TransitionScrollTimer <= TRANSITION_VERTICAL_SNAP_TIME)
                {
                    if (CameraComponent.Center.X > room.CenterPixel.X)
                        neighbour = room.GetNeighborRoom(1, 0);
                    else
                        neighbour = room.GetNeighborRoom(-1, 0);

                    if (neighbour == null) neighbour = room;

                    // Closeness is the camera centre's distance from the room centre divided by
                    // the room width: 0 at the centre, 0.5 at the edge. At the edge, the same
                    // blend computed from the neighbouring room's side gives the same colour, so
                    // the light changes without a jump. For a 400 px room with the camera centre
                    // 100 px right of the room centre, the light is a quarter of the way to the
                    // right neighbour's colour. A missing neighbour falls back to the room itself.
                    closenessToNeighbour = Math.Abs(CameraComponent.Center.X - room.CenterPixel.X)/Room.PIXEL_SIZE.X;
                    m_GameState.DirectionalLight.Color = Vector4.Lerp(room.LightColor,
                                                                      neighbour.LightColor,
                                                                      closenessToNeighbour);
                }
                else if (ScrollingMode == ScrollingType.Vertical)
                {
                    if (CameraComponent.Center.Y > room.CenterPixel.Y)
                        neighbour = room.GetNeighborRoom(0, 1);
                    else
                        neighbour = room.GetNeighborRoom(0, -1);

                    if (neighbour == null) neighbour = room;

                    closenessToNeighbour = Math.Abs(CameraComponent.Center.Y - room.CenterPixel.Y) / Room.PIXEL_SIZE.Y;
                    m_GameState.DirectionalLight.Color = Vector4.Lerp(room.LightColor,
                                                                      neighbour.LightColor,
                                                                      closenessToNeighbour);
                }
            }


            // Transition branch: smooth-steps TopLeft from m_LastTopLeft to m_TransitionEndPos by
            // timer / 0.5. The timer is advanced after the move, so the frame that pushes it past
            // 0.5 is the last one here, and the next frame resumes normal following.
            if (m_TransitionScrollTimer <= TRANSITION_VERTICAL_SNAP_TIME)
            {
                float smoothStepAmount = m_TransitionScrollTimer / TRANSITION_VERTICAL_SNAP_TIME;
                CameraComponent.TopLeft.X = MathHelper.SmoothStep(m_LastTopLeft.X,
                    m_TransitionEndPos.X, smoothStepAmount);
                CameraComponent.TopLeft.Y = MathHelper.SmoothStep(m_LastTopLeft.Y,
                    m_TransitionEndPos.Y, smoothStepAmount);

                m_TransitionScrollTimer += frameTime;

                // Close relevant door (corridor end), close to the player
                Door1 doorEnd = null;
                // Picks the end door on the player's side of their room: the left half gives the
                // left door, the right half the right door. Doors that are not Door1 come back
                // null and are left alone.
                Vector2 playerPosition = Player.Entity.Shape.Position;
                Room playerRoom = World.GetRoomFromPixel(playerPosition);
                if (playerRoom != null)
                {
                    playerPosition -= playerRoom.TopLeft;
                    if (playerPosition.X < Room.PIXEL_SIZE.X / 2.0f)
                        doorEnd = playerRoom.GetDoorLeft() as Door1;
                    else
                        doorEnd = playerRoom.GetDoorRight() as Door1;
                }
                // This is checked on every transition frame, so the door closes on the first frame
                // after 0.4 s in which it is open and unobstructed.
                if (m_TransitionScrollTimer > DOOR_CLOSE_TIME && doorEnd != null &&
                    doorEnd.IsOpen && !doorEnd.IsObstructed())
                {
                    doorEnd.Close();
                }

                // Give the player control back once the transition is over.
                if (m_TransitionScrollTimer > TRANSITION_VERTICAL_SNAP_TIME)
                {
                    Player.InputEnabled = true;
                }

                return;
            }


#region CORRIDOR CHANGE DETECTED
            Room currRoom = World.GetRoomFromPixel(Player.Entity.Shape.Position);
            // A corridor change needs both rooms known and in different corridors. Moving between
            // rooms of the same corridor just scrolls.
            if (currRoom != m_LastRoom &&
                currRoom != null && m_LastRoom != null &&
                !currRoom.IsSameCorridor(m_LastRoom))
            {
                m_TransitionScrollTimer = 0;

                // Only the two rooms of the transition are in the world,
                // so that their contents are not duplicated.
                World.Empty();
                World.Add(m_LastRoom);
                World.Add(currRoom);

                // Half a tile down, matching the Y offset used while following horizontally.
                m_TransitionEndPos = currRoom.TopLeft;

                m_TransitionEndPos.Y += Tile.SIZE.Y / 2;

                // reset the player's position
                // based on which room he's entering...
                if (currRoom.GridPosition.X < m_LastRoom.GridPosition.X)
                {
                    // Moving left puts the player 22.25 tiles from the new room's left edge;
                    // moving right puts them 1.75 tiles in. A purely vertical change keeps X.
                    Vector2 playerPosition = Player.Entity.Shape.Position;
                    playerPosition.X = currRoom.TopLeft.X + Tile.SIZE.X*22.25f;
                    Player.Entity.Position = playerPosition;
                }
                else if (currRoom.GridPosition.X > m_LastRoom.GridPosition.X)
                {
                    Vector2 playerPosition = Player.Entity.Shape.Position;
                    playerPosition.X = currRoom.TopLeft.X + Tile.SIZE.X*1.75f;
                    Player.Entity.Position = playerPosition;
                }

                // check enemies in the room we're going into - if they're close by (say, 4 tiles)
                // then reset their position.
                float nearbyRange = Tile.SIZE.X * 4;
                // Distances are measured from the player's new position, so only mobile enemies
                // within 4 tiles of the entry point are reset.
                for (int i = 0; i < currRoom.Children.Count; i++)
                {
                    Enemy enemy = currRoom.Children[i] as Enemy;
                    if (enemy != null && enemy.IsMobile)
                    {
                        float distance = (enemy.Position - Player.Entity.Position).Length();
                        if (distance < nearbyRange)
                            enemy.ResetPosition();
                    }
                }

                // Input stays off until the transition branch turns it back on. m_LastTopLeft is
                // left unchanged, so the easing starts from the last followed view.
                Player.InputEnabled = false;

                m_LastRoom = currRoom;

                return;
            }
#endregion

            // Outside any room, scrolling falls back to horizontal.
            ScrollingMode = ScrollingType.Horizontal;
            if (currRoom != null) ScrollingMode = currRoom.ScrollType;

            // Follow the player horizontally
            // and vertically if in a vertical area
            if (ScrollingMode == ScrollingType.Horizontal)
            {
                // Horizontal mode centres X on the player and locks Y to the room's top plus half
                // a tile.
                CameraComponent.TopLeft.X = Player.Entity.Shape.Position.X - CameraComponent.Size.X/2;

                if (currRoom != null)
                    CameraComponent.TopLeft.Y = currRoom.TopLeft.Y + Tile.SIZE.Y/2;
            }
            else
            {
                // Vertical mode locks X to the room's left edge and places the player's bottom 1.5
                // tiles below the view's vertical centre.
                if (currRoom != null)
                    CameraComponent.TopLeft.X = currRoom.TopLeft.X;

                float playerBottom = Player.Entity.Box.BottomRight.Y;
                CameraComponent.TopLeft.Y = playerBottom - CameraComponent.Size.Y/2 - Tile.SIZE.Y*1.5f;
            }

            // Without a room there is nothing to clamp or swap, and m_LastRoom keeps its old
            // value.
            if (currRoom == null)
                return;

            float lookDistance = VERTICAL_LOOK_DISTANCE;

            if (ScrollingMode == ScrollingType.Horizontal)
            {
                // At a corridor's right end, the camera cannot scroll right past the room's left
                // edge; at a left end, it cannot scroll left of it.
                if (currRoom.IsCorridorEndRight() && CameraComponent.TopLeft.X > currRoom.TopLeft.X)
                    CameraComponent.TopLeft.X = currRoom.TopLeft.X;

                if (currRoom.IsCorridorEndLeft() && CameraComponent.TopLeft.X < currRoom.TopLeft.X)
                    CameraComponent.TopLeft.X = currRoom.TopLeft.X;
            }
            else
            {
                // At a top end, the camera stops half a tile below the room top and the look range
                // loses the overshoot. For example, an overshoot of 50 px leaves 142.
                if (currRoom.IsCorridorEndTop())
                {
                    float bound = currRoom.TopLeft.Y + Tile.SIZE.Y*0.5f;
                    if (CameraComponent.TopLeft.Y < bound)
                    {
                        lookDistance -= (bound - CameraComponent.TopLeft.Y);
                        if (lookDistance < 0) lookDistance = 0;
                        CameraComponent.TopLeft.Y = bound;
                    }
                }
                // At a bottom end, the look range is the distance left to the bound, so TopLeft.Y
                // plus the look target never passes it. For example, 100 px short of the bound
                // allows 100. When both ends apply, this overrides the top-end value.
                if (currRoom.IsCorridorEndBottom())
                {
                    float bound = currRoom.TopLeft.Y + Tile.SIZE.Y*0.5f;
                    if (CameraComponent.TopLeft.Y > bound)
                    {
                        CameraComponent.TopLeft.Y = bound;
                        lookDistance = 0;
                    }
                    else
                    {
                        lookDistance = bound - CameraComponent.TopLeft.Y;
                    }
                }
            }

            // The target is capped at 192 and is added after clamping. In horizontal mode, or
            // without input, the target returns to 0.
            if (VerticalLookInput > 0 && ScrollingMode == ScrollingType.Vertical)
                m_VerticalLookInterpolator.Target = Math.Min(lookDistance, VERTICAL_LOOK_DISTANCE);
            else
                m_VerticalLookInterpolator.Target = 0;

            CameraComponent.TopLeft.Y += m_VerticalLookInterpolator.Current;

            // Following the player can change which room CurrentRoom is, so grab the captured
            // current room list before we update anything.
            // This will add all new rooms to the list, but it will also make it containt
            // rooms that aren't going to be active after this frame.
            List<Room> roomsBeforeUpdate = m_NewlyDeactivatedRooms;
            // Snapshot of the rooms in the world before the rebuild, held in
            // m_NewlyDeactivatedRooms.
            roomsBeforeUpdate.Clear();
            foreach (GameObject go in World.Children)
            {
                Room gameObjectAsRoom = go as Room;
                if (gameObjectAsRoom != null)
                    roomsBeforeUpdate.Add(gameObjectAsRoom);
            }

            // Only the rooms within a range around the camera's central room are swapped in.
            World.Empty();

            // Up to five grid cells centred on the camera's cell are tried along the scroll axis.
            // Rooms are kept when their centre lies within 1.3 room sizes of the camera centre.
            // With the camera centre on a room centre, the neighbours at 1.0 stay and the cells
            // two away, at 2.0, drop. With the camera 0.4 rooms right of centre, the left
            // neighbour at 1.4 drops too.
            Point gridPosition = World.GetRoomGridPositionFromPixel(CameraComponent.Center);

            if (ScrollingMode == ScrollingType.Horizontal)
            {
                float ROOM_SWAP_THRESHOLD_RANGE = ROOM_SWAP_THRESHOLD * Room.PIXEL_SIZE.X;
                int firstX = gridPosition.X - 2;
                for (int x = firstX; x < firstX + 5; x++)
                {
                    Room r = World.GetRoomFromGrid(new Point(x, gridPosition.Y));
                    if (r != null && Math.Abs(r.CenterPixel.X - CameraComponent.Center.X) < ROOM_SWAP_THRESHOLD_RANGE)
                        World.Add(r);
                }
            }
            else
            {
                float ROOM_SWAP_THRESHOLD_RANGE = ROOM_SWAP_THRESHOLD * Room.PIXEL_SIZE.Y;
                int firstY = gridPosition.Y - 2;
                for (int y = firstY; y < firstY + 5; y++)
                {
                    Room r = World.GetRoomFromGrid(new Point(gridPosition.X, y));
                    if (r != null && Math.Abs(r.CenterPixel.Y - CameraComponent.Center.Y) < ROOM_SWAP_THRESHOLD_RANGE)
                        World.Add(r);
                }
            }

            // Track rooms that this frame's change added to the world.
            m_NewlyActivatedRooms.Clear();
            m_ActiveRooms.Clear();
            foreach (GameObject go in World.Children)
            {
                Room gameObjectAsRoom = go as Room;
                if (gameObjectAsRoom != null)
                {
                    m_ActiveRooms.Add(gameObjectAsRoom);
                    if (!roomsBeforeUpdate.Contains(gameObjectAsRoom))
                        m_NewlyActivatedRooms.Add(gameObjectAsRoom);
                }
            }

            // Track rooms that this frame's change made non-current.
            // Remove any room from the newly-removed list if it appears in the active room list.
            for (int i = roomsBeforeUpdate.Count - 1; i >= 0; i--)
            {
                // Walks backwards so RemoveAt does not shift entries not yet visited. What remains
                // are the rooms dropped this frame.
                if (World.Children.Contains(roomsBeforeUpdate[i]))
                    m_NewlyDeactivatedRooms.RemoveAt(i);
            }

            // Sort active rooms by distance from starting point.  This guarantees that we can
            // use the boundary values to check for new additons.
            m_ActiveRooms.Sort(delegate(Room a, Room b)
            {
                // The sum of grid X and Y orders rooms along the scroll axis, because the rooms
                // added share the other coordinate. Index 0 is the leftmost or topmost room.
                return (a.GridPosition.X + a.GridPosition.Y) - (b.GridPosition.X + b.GridPosition.Y);
            });

            // If the set of active rooms changed, update the boundaries.
            if (m_NewlyActivatedRooms.Count > 0 || m_NewlyDeactivatedRooms.Count > 0)
            {
                // Boundaries are rebuilt only when rooms came or went; otherwise they keep the
                // shifts made below.
                ResetDeactivationBoundaryTopLeft();
                ResetDeactivationBoundaryBottomRight();
            }

            // collect inactive enemies
            for (int i = 0; i < World.Children.Count; i++)
            {
                Room room2 = World.Children[i] as Room;
                if (room2 == null) continue;
                foreach (GameObject go in room2.Children)
                {
                    Enemy enemy = go as Enemy;
                    if (enemy != null && enemy.PreventBunching && enemy.IsActive)
                    {
                        Vector2 enemyPosition = enemy.Position;
                        // && binds tighter than ||, so each test pairs a mode with its axis. Each
                        // enemy switched off moves its boundary 80 px inward, and the boundary is
                        // then pushed back out to at least 80 px beyond the camera edge. For
                        // example, with the boundary at 16 and the camera's left edge at 200, an
                        // enemy at X 10 moves it to 96. A second enemy at 90 moves it to 176,
                        // which is capped at 120.
                        if (ScrollingMode == ScrollingType.Horizontal &&
                            enemyPosition.X < m_DeactivationBoundaryTopLeft ||
                            ScrollingMode == ScrollingType.Vertical &&
                            enemyPosition.Y < m_DeactivationBoundaryTopLeft)
                        {
                            enemy.IsActive = false;
                            m_InactiveEnemiesTopLeft.Add(enemy);
                            m_DeactivationBoundaryTopLeft += DEACTIVATION_BOUNDARY_INCREMENT;
                            EnsureDeactivationBoundaryIsOffscreen();
                        }
                        else if (ScrollingMode == ScrollingType.Horizontal &&
                                    enemyPosition.X > m_DeactivationBoundaryBottomRight ||
                                    ScrollingMode == ScrollingType.Vertical &&
                                    enemyPosition.Y > m_DeactivationBoundaryBottomRight)
                        {
                            enemy.IsActive = false;
                            m_InactiveEnemiesBottomRight.Add(enemy);
                            m_DeactivationBoundaryBottomRight -= DEACTIVATION_BOUNDARY_INCREMENT;
                            EnsureDeactivationBoundaryIsOffscreen();
                        }
                    }
                }
            }

            // activate inactive enemies
            float activeMinimumTopLeft = CameraComponent.TopLeft.X + DEACTIVATION_ON_CAMERA_MARGIN;
            // The TopLeft pair serves the horizontal and vertical modes respectively: the camera's
            // left or top edge plus 32 px. The BottomRight pair is its right or bottom edge minus
            // 32 px.
            float activeMaximumTopLeft = CameraComponent.TopLeft.Y + DEACTIVATION_ON_CAMERA_MARGIN;
            float activeMinimumBottomRight = CameraComponent.TopLeft.X + CameraComponent.Size.X - DEACTIVATION_ON_CAMERA_MARGIN;
            float activeMaximumBottomRight = CameraComponent.TopLeft.Y + CameraComponent.Size.Y - DEACTIVATION_ON_CAMERA_MARGIN;

            // As soon as one enemy on a side is more than 32 px inside the view, the whole side is
            // reactivated and its boundary is rebuilt from the active rooms.
            for (int i = 0; i < m_InactiveEnemiesTopLeft.Count; i++)
            {
                if (ScrollingMode == ScrollingType.Horizontal && m_InactiveEnemiesTopLeft[i].Position.X > activeMinimumTopLeft ||
                    ScrollingMode == ScrollingType.Vertical && m_InactiveEnemiesTopLeft[i].Position.Y > activeMaximumTopLeft)
                {
                    foreach (Enemy enemy in m_InactiveEnemiesTopLeft)
                        enemy.IsActive = true;
                    m_InactiveEnemiesTopLeft.Clear();
                    ResetDeactivationBoundaryTopLeft();
                    break;
                }
            }
            for (int i = 0; i < m_InactiveEnemiesBottomRight.Count; i++)
            {
                if (ScrollingMode == ScrollingType.Horizontal && m_InactiveEnemiesBottomRight[i].Position.X < activeMinimumBottomRight ||
                    ScrollingMode == ScrollingType.Vertical && m_InactiveEnemiesBottomRight[i].Position.Y < activeMaximumBottomRight)
                {
                    foreach (Enemy enemy in m_InactiveEnemiesBottomRight)
                        enemy.IsActive = true;
                    m_InactiveEnemiesBottomRight.Clear();
                    ResetDeactivationBoundaryBottomRight();
                    break;
                }
            }

            // Recorded only after a full update; the transition and corridor-change paths return
            // before this point.
            m_LastRoom = currRoom;
            m_LastTopLeft = CameraComponent.TopLeft;

            // The physics space is fetched once, from the nearest GameStateComponent.
            if (m_Space == null)
                m_Space = Nearest<GameStateComponent>().PhysicsSpace;
        }

        /// <summary>
        /// Keeps each boundary at least 80 px outside the camera on the current axis. The top-left
        /// boundary stays no greater than the camera's near edge minus 80, and the bottom-right
        /// boundary no less than its far edge plus 80.
        /// </summary>
        private void EnsureDeactivationBoundaryIsOffscreen()
        {
            // Make sure that any of the boundaries are "off screen", so that the
            // given boundary value won't be ducked UNDER a certain minimum by the edge guard.
            float offscreenTopLeft = CameraComponent.TopLeft.X - DEACTIVATION_BOUNDARY_INCREMENT;
            float offscreenTopLeftY = CameraComponent.TopLeft.Y - DEACTIVATION_BOUNDARY_INCREMENT;

            if (ScrollingMode == ScrollingType.Horizontal && m_DeactivationBoundaryTopLeft > offscreenTopLeft)
                m_DeactivationBoundaryTopLeft = offscreenTopLeft;
            else if (ScrollingMode == ScrollingType.Vertical && m_DeactivationBoundaryTopLeft > offscreenTopLeftY)
                m_DeactivationBoundaryTopLeft = offscreenTopLeftY;

            float offscreenBottomRight = CameraComponent.TopLeft.X + CameraComponent.Size.X + DEACTIVATION_BOUNDARY_INCREMENT;
            float offscreenBottomRightY = CameraComponent.TopLeft.Y + CameraComponent.Size.Y + DEACTIVATION_BOUNDARY_INCREMENT;

            if (ScrollingMode == ScrollingType.Horizontal && m_DeactivationBoundaryBottomRight < offscreenBottomRight)
                m_DeactivationBoundaryBottomRight = offscreenBottomRight;
            else if (ScrollingMode == ScrollingType.Vertical && m_DeactivationBoundaryBottomRight < offscreenBottomRightY)
                m_DeactivationBoundaryBottomRight = offscreenBottomRightY;
        }

        /// <summary>
        /// Uses the first room of the sorted active list, so that list must be non-empty, and moves
        /// 16 px inside the room's near edge.
        /// </summary>
        private void ResetDeactivationBoundaryTopLeft()
        {
            if (ScrollingMode == ScrollingType.Horizontal)
                m_DeactivationBoundaryTopLeft = m_ActiveRooms[0].TopLeft.X;
            else
                m_DeactivationBoundaryTopLeft = m_ActiveRooms[0].TopLeft.Y;
            m_DeactivationBoundaryTopLeft += DEACTIVATION_EDGE_MARGIN;
        }

        /// <summary>
        /// Uses the far edge of the last sorted room, 16 px inside. With rooms at X 0 and 400, each
        /// 400 wide, the boundaries become 16 and 784.
        /// </summary>
        private void ResetDeactivationBoundaryBottomRight()
        {
            if (ScrollingMode == ScrollingType.Horizontal)
                m_DeactivationBoundaryBottomRight = (m_ActiveRooms[m_ActiveRooms.Count - 1].TopLeft.X + Room.PIXEL_SIZE.X);
            else
                m_DeactivationBoundaryBottomRight = (m_ActiveRooms[m_ActiveRooms.Count - 1].TopLeft.Y + Room.PIXEL_SIZE.Y);

            m_DeactivationBoundaryBottomRight -= DEACTIVATION_EDGE_MARGIN;
        }
    }
}
