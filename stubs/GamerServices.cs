// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices (sign-in and Xbox avatars),
// which MonoGame does not have. Nobody is signed in; an avatar description is an empty token
// and an avatar renderer is ready at once and draws nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        public static readonly SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();
    }

    public class SignedInGamer : Gamer
    {
    }

    /// <summary>No gamer is ever signed in here.</summary>
    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index] { get { return null; } }
    }

    public class AvatarDescription
    {
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            // The result comes back already completed, whereas XNA loads the description
            // asynchronously.
            return new CompletedAsyncResult(new AvatarDescription(), callback, state);
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return (AvatarDescription)((CompletedAsyncResult)result).Result;
        }

        public static AvatarDescription CreateRandom()
        {
            return new AvatarDescription();
        }
    }

    public enum AvatarRendererState
    {
        Loading,
        Ready,
        Unavailable,
    }

    public struct AvatarExpression
    {
    }

    public enum AvatarAnimationPreset
    {
        Clap,
    }

    public class AvatarAnimation
    {
        public AvatarAnimation(AvatarAnimationPreset preset)
        {
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
        }
    }

    public class AvatarRenderer : IDisposable
    {
        public const int BoneCount = 71;

        public AvatarRenderer(AvatarDescription description)
            : this(description, true)
        {
        }

        public AvatarRenderer(AvatarDescription description, bool useLoadingEffect)
        {
            // Every bone of the bind pose is the identity matrix here, not a real skeleton's
            // transform.
            List<Matrix> bindPose = new List<Matrix>();
            for (int i = 0; i < BoneCount; i++)
                bindPose.Add(Matrix.Identity);
            BindPose = bindPose.AsReadOnly();
        }

        /// <summary>
        /// Always Ready here; XNA's renderer reports Loading until the avatar has loaded.
        /// </summary>
        public AvatarRendererState State { get { return AvatarRendererState.Ready; } }
        public ReadOnlyCollection<Matrix> BindPose { get; private set; }
        public bool IsDisposed { get; private set; }
        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public Vector3 LightColor { get; set; }
        public Vector3 LightDirection { get; set; }

        /// <summary>Draws nothing: there is no avatar system here.</summary>
        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
