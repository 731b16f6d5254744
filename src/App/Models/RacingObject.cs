/*
 * Serializable description of one racing object: its type, a value T, rotation speed and angles,
 * and segments to delete.
 */
using System;
using App.Data;
using UnityEngine;

namespace App.Models
{
	[Serializable]
	public class RacingObject
	{
		public  RacingObjectType    Type;
		public  int                 SegmentsToDelete;	// для типа Segments
		public  float               T;
		public  float               RotationSpeed;
		public  float               Angle;					//  типа Object
		public  float               LinearAngleRange;
		
		//
		// Overrides
		//
		
		public override string      ToString()
		{
			// Example: a type named X with T 0.5 prints "X:0.5".
			return string.Format("{0}:{1}", Type, T);
		}
	}
}
