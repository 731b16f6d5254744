/*
 * Binds fields of plain classes to scene objects through SceneBind attributes and checks each
 * attribute form. The first test covers path forms: a global search by name, a search under a
 * base, adding a missing component, activating an inactive object, and logging a missing one. The
 * second covers pathless forms, where the field's type or the attribute's type selects the object.
 * There, only the component with no object of its own is added, on Scene.DefaultComponentsBase.
 */
using System.Linq;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>SceneBindContainer.BindObjects in the forms the controllers and views use.</summary>
public class SceneBindTests : GameTest
{
	class Service : MonoBehaviour
	{
	}

	class HudView
	{
		[SceneBind("Label")] public Text Label;
		/// <summary>
		/// The true argument makes the binder add a Button to the found object, which has only a
		/// Transform.
		/// </summary>
		[SceneBind("Button", true)] public Button Button;
		[SceneBind("Absent")] public Transform Absent;
		[SceneBind("Lost", logException: true)] public Transform Lost;
		[SceneBind("EndScreen", startActive: true)] public Canvas EndScreen;
	}

	class Services
	{
		[SceneBind] public Service Created;
		[SceneBind(typeof(BoxCollider))] public Collider Box;
		[SceneBind(isOptional: true)] public Image Optional;
		[SceneBind(isOptional: false)] public Slider Required;
	}

	[Fact]
	public void PathFormsFindGloballyOrUnderTheBaseCreateWhenAskedAndActivateWhenAsked()
	{
		var hud = new GameObject("HelmetUI");
		var globalLabel = new GameObject("Label").AddComponent<Text>();
		var panel = new GameObject("Panel");
		var panelLabel = RacingScene.Add<Text>("Label", panel.transform);
		var button = RacingScene.Add<Transform>("Button", panel.transform).gameObject;
		var endScreen = RacingScene.Add<Transform>("EndScreen", hud.transform).gameObject;
		var canvas = endScreen.AddComponent<Canvas>();
		endScreen.SetActive(false);

		var global = new HudView();
		var bound = SceneBindContainer.BindObjects(global);
		// Without a base, Label resolves to the root-level object, not the panel's child.
		Assert.Same(globalLabel, global.Label);
		// Inactive objects are found and activated only where asked.
		Assert.Same(canvas, global.EndScreen);
		Assert.True(endScreen.activeInHierarchy);
		// BindObjects returns the components it bound, the canvas among them.
		Assert.Contains(canvas, bound);

		var local = new HudView();
		var placeholder = new GameObject("placeholder").transform;
		// A preset value shows that a failed lookup leaves the field untouched.
		local.Absent = placeholder;
		SceneBindContainer.BindObjects(local, panel.transform);
		Assert.Same(panelLabel, local.Label);
		Assert.Same(button.GetComponent<Button>(), local.Button);
		Assert.NotNull(local.Button);
		// A missing path leaves the field as it was; only logException reports it.
		Assert.Same(placeholder, local.Absent);
		Assert.Null(local.Lost);
		// Lost is also missing in the global binding above, so its error is logged twice, once per
		// BindObjects call.
		Assert.Equal(2, Logs.Count(l => l.StartsWith("Error: ") && l.Contains("'Lost'")));
		Assert.DoesNotContain(Logs, l => l.Contains("Absent"));
	}

	[Fact]
	public void PathlessFormsShareOneCreatedInstanceFindByTypeAndCreateNothingElse()
	{
		var system = new GameObject("system");
		Scene.DefaultComponentsBase = system;
		// The attribute's type, not the field's, picks the collider.
		new GameObject("sphere").AddComponent<SphereCollider>();
		var box = new GameObject("box").AddComponent<BoxCollider>();

		var first = new Services();
		var second = new Services();
		SceneBindContainer.BindObjects(first);
		SceneBindContainer.BindObjects(second);

		Assert.NotNull(first.Created);
		Assert.Same(system, first.Created.gameObject);
		// Both binders get the same Service instance, placed on the default components object.
		Assert.Same(first.Created, second.Created);
		Assert.Same(box, first.Box);
		Assert.Null(first.Optional);
		Assert.Null(first.Required);
		Assert.Null(Object.FindObjectOfType<Image>());
		Assert.Null(Object.FindObjectOfType<Slider>());
		// Only the required one is reported, once per binder.
		Assert.Equal(2, Logs.Count(l => l.StartsWith("Warning: ") && l.Contains("Required")));
		Assert.DoesNotContain(Logs, l => l.Contains("Optional"));
	}
}
