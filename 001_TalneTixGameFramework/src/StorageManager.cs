/*
 * Wraps storage device selection and container opening. SelectDeviceThenCall starts the selector
 * and stores its async result. Update polls that result each frame; once it completes, Update sets
 * Device and runs the callback that was passed as async state. GetStorageContainer then opens the
 * named container on Device and blocks until it is open.
 */
using System;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework;

namespace TalneTix.GameFramework {
	/// <summary>
	/// This can save and load screen state for later.
	/// </summary>
	public class StorageManager {
		public string DefaultContainerName;
		public StorageDevice Device;
		public bool IsSelectingDevice {
			get { return m_DeviceSelectResult != null && !m_DeviceSelectResult.IsCompleted; }
		}
		private GameObject m_RootObject;
		private IAsyncResult m_DeviceSelectResult;

		public StorageManager(GameObject rootObject) {
			m_RootObject = rootObject;
			DefaultContainerName = "GameStorage";
		}

		public void SelectDeviceThenCall(Action callback) {
			if (GamerServiceUtilities.GuideVisible() == false) {
				// Only one selection runs at a time; calls made while the guide is visible or a
				// selection is pending are dropped, and their callback never runs.
				if (m_DeviceSelectResult == null) {
					m_DeviceSelectResult = StorageDevice.BeginShowSelector(m_RootObject.Game.PrimaryPlayer.Value, null, callback);
				}
			}
		}

		public StorageContainer GetStorageContainer() {
			// open a storage container
			IAsyncResult result = null;
			try {
				// If the open attempt throws, for example because Device is still null, the method
				// returns null instead of a container.
				result = Device.BeginOpenContainer(DefaultContainerName, null, null);
			}
			catch {
				return null;
			}

			// wait for container opening to finish
			result.AsyncWaitHandle.WaitOne();

			// Get the storage container.
			return Device.EndOpenContainer(result);
		}

		public void Update(GameTime gameTime) {
			if (m_DeviceSelectResult != null && m_DeviceSelectResult.IsCompleted) {
				Device = StorageDevice.EndShowSelector(m_DeviceSelectResult);
				Action actionAfterDeviceSelect = m_DeviceSelectResult.AsyncState as Action;
				if(actionAfterDeviceSelect != null) {
					actionAfterDeviceSelect();
				}
				// Clearing the result lets a later SelectDeviceThenCall start a new selection.
				m_DeviceSelectResult = null;
			}
		}
	}
}
