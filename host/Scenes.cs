// The scenes the host builds in place of the engine's scene files: objects, components and their
// inspector values (read from data/game.json), with blank placeholders for art and sound.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		Engine.Scenes["logo"] = () => { Camera(); Make<logo>("logo"); };
		Engine.Scenes["loading"] = () => { Camera(); Make<loading>("loading"); };
		Engine.Scenes["main"] = MainMenu;
	}

	/// <summary>The inspector values: data/game.json beside the host.</summary>
	public static readonly JObject Data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "game.json")));

	/// <summary>Sets a component's fields from a part of the data file.</summary>
	static T Values<T>(T target, string key)
	{
		JsonConvert.PopulateObject(Data[key].ToString(), target);
		return target;
	}

	static void MainMenu()
	{
		Camera();
		GameObject ui = new GameObject("UI");
		Values(ui.AddComponent<player_data>(), "player_data");
	}

	/// <summary>An object with the given component, under an optional parent.</summary>
	static T Make<T>(string name, Transform parent = null) where T : Component
	{
		var g = new GameObject(name);
		if (parent) g.transform.SetParent(parent, false);
		return g.GetComponent<T>() ?? g.AddComponent<T>();
	}

	static Camera Camera()
	{
		Camera cam = Make<Camera>("Main Camera");
		cam.tag = "MainCamera";
		return cam;
	}
}
