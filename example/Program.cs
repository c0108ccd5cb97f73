// Plays the engine's part: makes the first scene's objects, wakes and starts them, runs a few
// frames, then sends the application to the background.
using Installers;
using Plugins.Extensions.CrossPromoModule;
using UnityEngine;
using Zenject;

var scene = new GameObject("SceneContext");
scene.AddComponent<GameInstaller>();
scene.AddComponent<SceneContext>();
var crossPromo = new GameObject("CrossPromoManager");
crossPromo.AddComponent<CrossPromoManager>();

scene.SendMessage("Start");
crossPromo.SendMessage("Start");
for (var frame = 0; frame < 3; frame++)
    scene.SendMessage("Update");

scene.SendMessage("OnApplicationPause", true);
