/*
 * Runs a method as a step-by-step coroutine. The method receives a step number and returns a
 * Command that says what comes next: wait some seconds or frames, stop, loop back to step 0, or
 * jump to a step. Start, Pause, Resume and Stop only set flags and reset counters, while
 * ExecuteStep advances one step. InstantiateViaReflection fills each Coroutine field of a
 * GameObject with a coroutine bound to a matching method and adds it to the object's Coroutines
 * list.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Reflection;
using System.Linq.Expressions;

namespace TalneTix.GameFramework
{
    public class Coroutine
    {
        public Func<int, Command> Delegate;
        public bool IsStarted;
        public bool IsPaused;
        internal int CurrentStep;
        internal float WaitSecondsRemaining;
        internal int WaitFramesRemaining;
        internal GameObject Owner;

        public Coroutine(Func<int, Command> targetMethod)
        {
            this.Delegate = targetMethod;
            // Owner is null unless the target method belongs to a GameObject; Start then only
            // marks the coroutine started, without running step 0.
            this.Owner = this.Delegate.Target as GameObject;
        }

        public bool IsRunning()
        {
            return this.IsStarted && !this.IsPaused;
        }

        public void Pause()
        {
            if (!this.IsStarted) return;
            this.IsPaused = true;
        }

        public void Resume()
        {
            if (!this.IsStarted) return;
            this.IsPaused = false;
        }
        /// <summary>
        /// Start resets the same state as StartOnNextFrame; when the owner is in a scene, it also
        /// runs step 0 before returning.
        /// </summary>
        public void Start()
        {
            if (this.IsStarted) return;
            this.StartOnNextFrame();
            if (this.Owner != null && this.Owner.IsInScene())
            {
                this.ExecuteStep();
            }
        }

        public void StartOnNextFrame()
        {
            if (this.IsStarted) return;
            this.CurrentStep = 0;
            this.WaitSecondsRemaining = 0;
            this.WaitFramesRemaining = 0;
            this.IsStarted = true;
            this.IsPaused = false;
        }

        public void Stop()
        {
            this.IsStarted = false;
            this.IsPaused = false;
        }
        internal void ExecuteStep()
        {
            Command result = this.Delegate(this.CurrentStep);            

            // The counter advances after the call, so the next ExecuteStep moves to the following
            // step unless Loop or Goto overwrite it below.
            this.CurrentStep++;            

            WaitSecondsCommand wait = result as WaitSecondsCommand;
            // Waits add to whatever wait remains rather than replace it, e.g. 0.5 s left plus a 1
            // s wait gives 1.5 s.
            if (wait != null) this.WaitSecondsRemaining += wait.Seconds;
            WaitFramesCommand frames = result as WaitFramesCommand;
            if (frames != null) this.WaitFramesRemaining += frames.Frames;
            if (result is StopCommand)
            {
                this.Stop();
            }
            if (result is LoopCommand)
            {
                // CurrentStep is 1 here exactly when step 0 was just run, so looping would call
                // step 0 again and recurse without end.
                if (this.CurrentStep == 1)
                {
                    throw new Exception("Coroutine Loop not allowed on step 0.");
                }
                // Step 0 runs again within this same call, so a loop does not skip to the next
                // frame.
                this.CurrentStep = 0;
                this.ExecuteStep();
            }
            if (result is GotoCommand)
            {
                // Goto runs the target step at once; the recursive call hands back its own
                // command, and this one is handed back afterwards.
                this.CurrentStep = (result as GotoCommand).Step;
                this.ExecuteStep();
            }
            Command.GiveBack(result);
        }
       
        internal static void InstantiateViaReflection(GameObject instance)
        {
            Type t = instance.GetType();
            FieldInfo[] fields = t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            for (int i = 0; i < fields.Length; i++)
            {
                if (fields[i].FieldType == typeof(Coroutine))
                {
                    // Every "c_" is removed, so field c_Blink binds to method Blink. A field with
                    // no matching Func<int, Command> method makes CreateDelegate throw, and the
                    // catch leaves that field unset and unregistered.
                    string name = fields[i].Name.Replace("c_", "");
                    try
                    {
                        Func<int, Command> dl = (Func<int, Command>)System.Delegate.CreateDelegate(typeof(Func<int, Command>), instance, name);
                        Coroutine c = new Coroutine(dl);
                        fields[i].SetValue(instance, c);
                        instance.Coroutines.Add(c);
                    }
                    catch
                    {
                    }
                }
            }
        }        
    }

    public class CoroutineAttribute: Attribute
    {
        public CoroutineAttribute()
        {
        }
    }

}
