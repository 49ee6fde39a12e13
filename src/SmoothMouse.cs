/*
 * Polls mouse and gamepad trigger input every frame. MouseInput scales the raw mouse delta to a 60
 * fps frame and keeps a short history. It averages that history with geometrically decaying
 * weights, then derives an acceleration rate that counts only above a threshold. GamepadInput
 * wraps two named trigger axes. Their presence is probed once in Awake, and each reports a value
 * only after first giving non-zero input.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Oblerio
{
	public class SmoothMouse : MonoBehaviour
	{
		public MouseInput Mouse;
		public GamepadInput Gamepad;

		void Awake()
		{
			Gamepad.Awake ();
		}

		void Update ()
		{
			Mouse.Update();
			Gamepad.Update();
		}


		[Serializable]
		public class MouseInput
		{
			[HideInInspector]
			public Vector2 InputVector = Vector2.zero;
			public Vector2 Sensitivity = new Vector2(5,5);
			public int SmoothSteps = 10;
			public float SmoothWeight = 0.5f;

			[HideInInspector]
			public float  AccelerationRate    =  0;
			public bool  Acceleration = false;
			public float  AccelerationThreshold = 0.4f;

			Vector2 m_Move = Vector2.zero;
			List<Vector2> m_SmoothBuffer = new List<Vector2>();
		
			public void Update ()
			{
				// Scale the raw mouse delta relative to a 60 fps frame
				float fpsTargetFactor = Time.unscaledDeltaTime * 60f;
				// At 30 fps the factor is 2, so a raw delta of 1 becomes 2. That keeps the
				// per-second motion the same as at 60 fps.
				m_Move.x = Input.GetAxisRaw("Mouse X") * fpsTargetFactor;
				m_Move.y = Input.GetAxisRaw("Mouse Y") * fpsTargetFactor;
	
				// Clamp the values
				SmoothSteps = Mathf.Clamp(SmoothSteps, 1, 20);
				SmoothWeight = Mathf.Clamp01(SmoothWeight);

				// Add current mouse position to the smoothing buffer
				while (m_SmoothBuffer.Count > this.SmoothSteps)
					m_SmoothBuffer.RemoveAt(0);
				// Trimming happens before adding, so the buffer holds up to SmoothSteps + 1
				// entries.
				m_SmoothBuffer.Add(m_Move);

				float currentWeight = 1;
				Vector2 smoothedMove = Vector2.zero;
				float moveWeights = 0;

				// An optimized average by the weights
				for (int i = m_SmoothBuffer.Count - 1; i > 0; i--)
				{
					// Entries are summed from the newest down to index 1, so index 0 is left out.
					// A single-entry buffer yields a zero move.
					smoothedMove += m_SmoothBuffer[i] * currentWeight;
					moveWeights += 1 * currentWeight;
				
					// At 60 fps with SmoothWeight 0.5, the weights run 1, 0.5, 0.25 and so on from
					// newest to oldest.
					currentWeight *= this.SmoothWeight / fpsTargetFactor;
				}

				// Prevent zero division here: if the smoothing is maximum, 
				// dividing by 1 still causes a very small rotation, but that is negligible
				moveWeights = Mathf.Max(1, moveWeights);
				this.InputVector = NaNSafe.Vector2(smoothedMove / moveWeights, Vector2.zero);

				// Update acceleration speed
				this.AccelerationRate = 0;
			
				float absX = Mathf.Abs(InputVector.x);
				float absY = Mathf.Abs(InputVector.y);
			
				if (this.Acceleration)
				{
					// The rate is the smoothed move's length divided back by the frame factor. For
					// example, (0.3, 0.4) at 60 fps gives 0.5, which is above the default 0.4
					// threshold and so is kept.
					this.AccelerationRate = Mathf.Sqrt(absX * absX + absY * absY) / fpsTargetFactor;
					this.AccelerationRate = this.AccelerationRate <= this.AccelerationThreshold ? 0 : this.AccelerationRate;
				}
			}
		}


		[Serializable]
		public class GamepadInput
		{
			[HideInInspector]
			public Axis L2_Axis;
			public string L2_Axis_Name = "GamePad L2 Axis";
			[HideInInspector]
			public Axis R2_Axis;
			public string R2_Axis_Name = "GamePad R2 Axis";

			public void Awake()
			{
				// Axis names are read only here, so changing them afterwards does not rebind the
				// axes.
				this.L2_Axis = new Axis(L2_Axis_Name);
				this.R2_Axis = new Axis(R2_Axis_Name);
			}

			public void Update()
			{
				if (this.L2_Axis.defined)
				{
					this.L2_Axis.Update();
				}
				if (this.R2_Axis.defined)
				{
					this.R2_Axis.Update();
				}
			}


			public class Axis
			{
				public string name;
				public float Value;
				public bool defined;
				public bool inited;

				public Axis(string name)
				{
					this.name = name;

					try
					{
						// Input.GetAxisRaw throws for an axis that is not set up in the input
						// manager. That leaves defined false, and Update then skips the axis.
						Input.GetAxisRaw(name);

						this.defined = true;
					}
					catch (Exception)
					{
					}
				}

				public void Update()
				{
					if (!inited)
					{
						// Value stays 0 until the axis first reads non-zero. After that, the -1..1
						// axis is mapped to 0..1: -1 gives 0, 0 gives 0.5 and 1 gives 1.
						this.inited = Input.GetAxis(this.name) != 0;
					}
					else
					{
						this.Value = (Input.GetAxis(this.name) + 1) / 2f;
					}
				}
			}
		}
	}
}
