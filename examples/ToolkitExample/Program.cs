using System;
using CYBEVIO.VLComponetToolKit;
using UnityEngine;
using UnityEngine.Experimental.Director;
using VLEngine;
using VritualLife.VREditor;

// Does the engine's part for the component toolkit: puts the behaviour of each resource of the
// shipped ResourceCenter/ on an object, loads it and runs frames, then prints what was built.
class Program
{
    static void Main()
    {
        Show(ResType.RT_MODEL, "3f2a9c1e-5b7d-4e8f-a1c2-9d8e7f6a5b01");
        Show(ResType.RT_MODEL_WITH_BONES, "7c4e2a1b-9d3f-4b6e-8a5c-1e2f3a4b5c02");
    }

    static void Show(ResType type, string id)
    {
        VLResBehaviour behaviour = VLResComponentFactory.AddResComponent(new VLGameObject(new GameObject(type.ToString())), type);
        behaviour.m_resId = id;
        behaviour.resLoadFinish = b => Console.WriteLine(b.GetType().Name + " loaded " + id);
        behaviour.LoadRes();
        Host.Run(0.2f);
        var model = (GameObject)behaviour.GetResObj();
        if (model == null)
        {
            Console.WriteLine("  the resource center found nothing for " + id);
            return;
        }
        foreach (Transform part in model.GetComponentsInChildren<Transform>())
            Console.WriteLine("  " + part.gameObject.name + " layer " + part.gameObject.layer);
        var player = model.GetComponent<PlayAnimation>();
        if (player != null)
            Console.WriteLine("  playing " + player.GetCurrentPlayable().CastTo<AnimationClipPlayable>().clip.name);
    }
}
