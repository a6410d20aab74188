/*
 * A plain holder with one public integer Size and no behaviour.
 */
using TalneTix.GameFramework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MetroidGame
{
    #region EmptySpaceGroup class.

    public class EmptySpaceGroup
    {
        public int Size;
    }

    #endregion
}
