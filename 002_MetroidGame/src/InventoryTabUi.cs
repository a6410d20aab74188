/*
 * Groups the inventory tab's info, item-grid and recipes panels under one game object. It places
 * the panels at fixed pixel offsets from a shared top-left corner and shows or hides them
 * together. The grid and recipes panels each get a reference to the info panel, and the grid also
 * gets the recipes panel. Update and input handlers are registered with empty bodies.
 */
namespace MetroidGame
{
    using Microsoft.Xna.Framework;
    using TalneTix.GameFramework;


    public class InventoryTabUi : GameObject
    {
        private Vector2 m_TopLeft; // Position of top-left corner of the view.
        private InfoPanelUi         m_ItemInfoUi;
        private ItemGridUi          m_ItemGridUi;
        private RecipesUi           m_RecipesUi;

        public Vector2 TopLeft   
        { 
            get { return m_TopLeft; } 
            set
            {
                m_TopLeft = value; 
                // Offsets are in pixels from the tab's corner. In this class, the TopLeft setter
                // is the only place the panels are repositioned.
                m_ItemInfoUi.TopLeft = value + new Vector2(74, 80);
                m_ItemGridUi.TopLeft = value + new Vector2(425, 81);
                m_RecipesUi.TopLeft  = value + new Vector2(827, 81);
            }
        }

        public bool IsVisible
        {
            get
            {
                // Reads the info panel alone; the setter keeps all three panels in step, so one
                // stands for the group.
                return m_ItemInfoUi.IsVisible;
            }
            set
            {
                m_ItemInfoUi.IsVisible = value;
                m_RecipesUi.IsVisible = value;
                m_ItemGridUi.IsVisible = value;
            }
        }
        
        public InventoryTabUi(GameObject parent)
            : base("InventoryTabUi", parent)
        {
            // The info panel is built first because the recipes and grid panels are handed a
            // reference to it, and the grid is built last because it also takes the recipes panel.
            m_ItemInfoUi = new InfoPanelUi(this);
            m_RecipesUi = new RecipesUi(this) { InfoPanel = m_ItemInfoUi };
            m_ItemGridUi = new ItemGridUi(this) 
            { 
                InfoPanel = m_ItemInfoUi, 
                RecipesPanel = m_RecipesUi 
            };
            Add(new UpdateableComponent(OnUpdate));
            Add(new InputHandlerComponent(HandleInput));
        }
        
        private void HandleInput(InputContext inputContext)
        {
        }

        private void OnUpdate(GameTime gameTime)
        {
            
        }
    }
}
