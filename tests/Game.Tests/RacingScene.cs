using System.Collections.Generic;
using System.Linq;
using App.Controllers;
using App.Controllers.Racing;
using App.Data;
using App.Models;
using UnityEngine;
using Utils.Splines.Pipes;

/// <summary>
/// The few racing-level objects the racing tests need (gaps.md §9 row 19): a straight pipe with a
/// baked spline, the racer with its back trigger, the head it reads and the main camera.
/// </summary>
public static class RacingScene
{
	/// <summary>A pipe along +x with a node every 10 units, baked as the editor bakes it.</summary>
	public static Pipe CreatePipe(int nodes, Transform parent = null)
	{
		var widget = Add<SplineWidget>("pipe", parent);
		for (int i = 0; i < nodes; i++)
			Add<SplineNode>("node", widget.transform).transform.position = new Vector3(i * 10, 0, 0);
		var pipe = widget.gameObject.AddComponent<Pipe>();
		pipe.Radius = 2f;
		pipe.Spline = widget.gameObject.AddComponent<CachedSpline>();
		pipe.Spline.CreateCache(widget);
		return pipe;
	}

	/// <summary>A new object under parent with a T (the Transform itself for T = Transform).</summary>
	public static T Add<T>(string name, Transform parent = null) where T : Component
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		return typeof(T) == typeof(Transform) ? go.transform as T : go.AddComponent<T>();
	}

	/// <summary>An inactive holder: prefabs under it stay out of scene searches, their copies don't.</summary>
	public static Transform Prefabs()
	{
		var holder = new GameObject("prefabs");
		holder.SetActive(false);
		return holder.transform;
	}

	/// <summary>The container's objects of a type, in track order.</summary>
	public static List<RacingGameObject> OfType(RacingContainer c, RacingObjectType type)
	{
		return c.Items.Where(i => i.RacingObject.Type == type).OrderBy(i => i.RacingObject.T).ToList();
	}

	public static PipeRacer CreateRacer()
	{
		EngineLoop.CreateMainCamera();
		Add<Transform>("CenterEyeAnchor");
		var racer = Add<PipeRacer>("racer");
		racer.BackTrigger = Add<RemoteTrigger>("back", racer.transform);
		return racer;
	}

	/// <summary>Short zones and spacing so that a race on a 300-unit pipe takes about 20 s.</summary>
	public static RacingGenerationParams Params()
	{
		return new RacingGenerationParams
		{
			Name = "test", StartSpeed = 10, FailObjectSpeed = 12, StartZoneLength = 20, EndZoneLength = 20,
			DistanceMin = 25, DistanceMax = 35, PointsPerSession = 20, PointsPerObjectLinear = 1, PointsPerObjectRadial = 5
		};
	}

	/// <summary>The "Medium" row of data.json.</summary>
	public static RacingObjectDistribution Distribution()
	{
		var d = new RacingObjectDistribution { Name = "test", VirusGates = 0.15f, SpeedBonus = 0.15f, LinearBonus = 0.28f, RadialBonus = 0.28f, EmptySpace = 0.14f };
		d.Fill();
		return d;
	}

	public static Model InitGeneral(ViewModel viewModel)
	{
		var model = new Model();
		model.ComplexitySet = new ComplexitySet { Complexity = Complexity.Medium, RacingParams = Params(), RacingObjectDistribution = Distribution() };
		ActiveComponent.InitGeneralComponents(model, null, null, viewModel, null);
		return model;
	}
}
