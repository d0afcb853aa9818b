/*
 * Creates and drives a car's sound and visual effects, all sharing one emitter GameObject that
 * rides on the car's mass-center transform. The engine, gearbox, bangs, burnout and skid parts
 * always exist. Nitro and blowoff are built only when the car has them or full init is forced, so
 * every call on those two is null-checked. The owner constructs it, calls Start once, calls Update
 * every frame and SetVolume when levels change, and calls Remove at the end to tear the parts down
 * and destroy the emitter.
 */
using UnityEngine;

using DB.Cars.Effects;
using LanteTra;


namespace DB.Cars
{
public class EffectsSystem
{
	public Sound_Engine		 		engine		= null;
	public Sound_GearBox			gearbox		= null;
    public Engine_Bangs             bangs       = null;
	public BurnoutEffect_Race	 	burnout 	= null;
    public Engine_Nitro             nitro       = null;
    public Wheel_Skid               skid        = null;
    public Blowoff                  blowoff     = null;

	private GameObject        		soundEmitter;
	private Car                     targetCar;

	//********************************************

	public	EffectsSystem(Car targetCar, bool forcedFullInit)
	{
		//initializing parts
		{
		//sound emitter object
			soundEmitter = new GameObject("soundSystemEmitter");
			engine		= new Sound_Engine(targetCar, soundEmitter);
			gearbox		= new Sound_GearBox(targetCar, soundEmitter);
            bangs       = new Engine_Bangs(targetCar, soundEmitter);
			burnout		= new BurnoutEffect_Race(targetCar, soundEmitter);
            skid        = new Wheel_Skid(targetCar, soundEmitter);
        }

        // Built only if the car's engine offers nitro, unless forcedFullInit asks for every part
        // anyway.
        if (targetCar.physic.engine.nitroAvailable || forcedFullInit)
        {
            nitro       = new Engine_Nitro(targetCar, soundEmitter);
        }

        if (targetCar.blowoffParams.id != BlowoffID.none || forcedFullInit)
        {
            blowoff     = new Blowoff(targetCar, soundEmitter);
        }

        // SetGroundLevel below reads this.targetCar, so this field must be set before that call.
        this.targetCar = targetCar;

		var soundEmitterTransform = soundEmitter.transform;
		soundEmitterTransform.parent        = targetCar.massCenterTransform;
		soundEmitterTransform.localRotation = Quaternion.identity;
		// The emitter sits 0.6 units above the mass center in its local frame and follows the car
		// as it moves.
		soundEmitterTransform.localPosition = Vector3.up * 0.6f;

        SetGroundLevel(this.targetCar.groundLevel);
	}

    internal void SetGroundLevel(float groundLevel)
    {
        if (nitro != null)
        {
            nitro.SetGroundLevel(groundLevel);
        }
    }

	public void SetVolume(float volume)
	{
        // The caller's volume is scaled by the car audio setting. For example, 0.5 with a car
        // level of 0.8 gives 0.4 to every part.
        float value = volume * Config.audio.cars;
		engine.SetVolume(value);
		gearbox.SetVolume(value);
        bangs.SetVolume(value);
        skid.SetVolume(value);

        if (nitro != null)
        {
            nitro.SetVolume(value);
        }

        if (blowoff != null)
        {
            blowoff.SetValume(value);
        }
	}

	public void Start(LanteTra.Environment env)
	{
		engine.Endable();
		// Burnout needs this preparation before its first Update.
		burnout.Prepare();										//preparing burnout effect structs
	}

    public void SwitchToCockpit()
    {
        engine.SwitchToCockpit();
    }

    public void SwitchToCarBody()
    {
        engine.SwitchToBody();
    }


    public void Update()
	{
		engine.Update();
		bangs.Update();
		burnout.Update();

        skid.Update();

        if (nitro != null)
        {
            nitro.Update();
        }

        if (blowoff != null)
        {
            blowoff.Update();
        }
    }

	//********************************************

	public	void Remove()				
	{
		engine.Remove();	
		burnout.Remove();
		skid.Remove();

        if (nitro != null)
        {
            nitro.Remove();
        }

        bangs.Remove();

		// The emitter is destroyed last, taking any child objects with it.
		Object.Destroy(soundEmitter);	
	}
};

}	//	namespace DB.Cars
