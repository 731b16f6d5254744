/*
 * Only stores an Inspector-assigned list of materials; it has no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class PipeMaterials : MonoBehaviour
{
	public List<Material> _materials;
}
