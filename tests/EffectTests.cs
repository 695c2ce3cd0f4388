/*
 * Builds one scene object for each spell-effect component and gives each what it works on: a
 * parent, an emitter, a sprite, an audio source, an animator, a particle system or a collision
 * handler. It then advances simulated time in stages and checks the visible result of each
 * component. Add<T> gives every component its own fresh named object, optionally parented. After
 * 0.1 s it checks the start-up effects, and after a further 1.2 s the ones timed at 0.5 s. Last
 * come the cleanup effects, once Parent and the vibrate object are destroyed. All objects share
 * one scene, so each stage sees the state left by the one before.
 */
using System;
using UnityEngine;
using DigitalRuby.PyroParticles;
using Xunit;

// The spell effect components run on the objects they sit on.
public class EffectTests : GameTest
{
    /// <summary>
    /// Each call makes a separate GameObject, so two components that must share an object are
    /// joined by calling AddComponent on the returned component's gameObject, as for Emit,
    /// EmitDelay, Fade, FadeAudio, Pain and BlockConfingo.
    /// </summary>
    static T Add<T>(string name, GameObject parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null) {
            go.transform.SetParent(parent.transform);
        }
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Keeps the object passed to the last HandleCollision call, so the test can check which object
    /// the forwarding script reports.
    /// </summary>
    class Handler : ICollisionHandler
    {
        public GameObject Hit;
        public void HandleCollision(GameObject obj, Collision col) { Hit = obj; }
    }

    [Fact]
    public void Effects_RunOnTheirObjects()
    {
        // The only object set at x = 3; the Trophy check near the end expects Trophy's world x to
        // be 3 after 1.3 s.
        GameObject point = new GameObject("point0");
        point.transform.position = new Vector3(3, 0, 0);
        GameObject parent = new GameObject("Parent");

        // Alone, Feather and Deer are children of Parent: Alone and Feather are expected to be
        // detached after 0.1 s and Alone destroyed after its 0.5 s, and Feather and Deer are
        // expected gone once Parent is destroyed.
        Alone alone = Add<Alone>("Alone", parent);
        alone._Time = 0.5f;
        EllipsoidParticleEmitter emit = Add<EllipsoidParticleEmitter>("Emit");
        // Emit with 0.5 s is expected to have turned its emitter off by the 1.3 s check.
        Emit emitStop = emit.gameObject.AddComponent<Emit>();
        emitStop._Time = 0.5f;
        // EmitDelay with 0.5 s is expected to hold emit false at 0.1 s and turn it on by 1.3 s.
        EllipsoidParticleEmitter delayed = Add<EllipsoidParticleEmitter>("EmitDelay");
        delayed.gameObject.AddComponent<EmitDelay>()._Time = 0.5f;
        Fade fade = Add<SpriteRenderer>("Fade").gameObject.AddComponent<Fade>();
        AudioSource audio = Add<AudioSource>("FadeAudio");
        audio.gameObject.AddComponent<FadeAudio>();
        Feather feather = Add<Feather>("Feather", parent);
        Deer deer = Add<Deer>("Deer", parent);
        Pain pain = Add<Animator>("Pain").gameObject.AddComponent<Pain>();
        PlaySound sound = Add<PlaySound>("PlaySound");
        // The check after the first wait looks for an AudioSource on a child named after this clip
        // ("ding") under "Main Camera".
        sound._Sound = new AudioClip { name = "ding", length = 1 };
        RandPosition rand = Add<RandPosition>("RandPosition");
        rand._PosEnd = new Vector3(1, 1, 1);
        Shake shake = Add<Shake>("Shake");
        RandPos randPos = Add<RandPos>("RandPos");
        Trophy trophy = Add<Trophy>("Trophy");
        trophy._Path = parent;
        MagicMove move = Add<MagicMove>("MagicMove");
        move._End = new Vector3(0, 2, 0);
        move.time = 0.5f;
        // Breakable gets one child piece at local x = 1 and an effect emitter switched off here,
        // and the effect is expected to be emitting by 1.3 s.
        Breakable breakable = Add<Breakable>("Breakable");
        GameObject piece = new GameObject("Piece");
        piece.transform.SetParent(breakable.transform);
        piece.transform.localPosition = new Vector3(1, 0, 0);
        breakable._Effect = Add<EllipsoidParticleEmitter>("Effect").gameObject;
        breakable._Effect.GetComponent<EllipsoidParticleEmitter>().emit = false;
        ParticleSystem ps = Add<ParticleSystem>("Confringo");
        // Three particles exist before BlockConfingo is added; after its BSShield and 1.2 s the
        // first one's y velocity is expected to be exactly -5.
        ps.Emit(3);
        BlockConfingo confringo = ps.gameObject.AddComponent<BlockConfingo>();
        BlockSectumsempra sectumsempra = Add<BlockSectumsempra>("Sectumsempra");
        VibrateBehaviour vibrate = Add<VibrateBehaviour>("Vibrate");
        FireCollisionForwardScript forward = Add<FireCollisionForwardScript>("Fire");
        Handler handler = new Handler();
        forward.CollisionHandler = handler;

        // First stage: 0.1 s of simulated time, enough for effects that act when they start.
        GameHost.Wait(0.1f);
        Assert.Null(alone.transform.parent);
        Assert.Null(feather.transform.parent);
        Assert.False(delayed.emit);
        Assert.True(pain.GetComponent<Animator>().GetBool("pain"));
        Assert.True(GameObject.Find("Main Camera/ding").GetComponent<AudioSource>().isPlaying);
        Assert.NotNull(shake.GetComponent<iTween>());
        Assert.NotNull(randPos.GetComponent<iTween>());
        Assert.InRange(rand.transform.localPosition.y, 0, 1);
        // Device calls reach the console, which GameTest redirects into Out, so they are checked
        // as text.
        Assert.Contains("[device] vibrate 0,100,100,100,500 repeat -1", Out.ToString());
        // BSShield is called directly on one component and sent by SendMessage to the other; the
        // Sectumsempra object is expected destroyed by the next stage.
        confringo.BSShield();
        sectumsempra.gameObject.SendMessage("BSShield");
        forward.OnCollisionEnter(new Collision());
        Assert.Same(forward.gameObject, handler.Hit);

        // Brings the total to 1.3 s, past every 0.5 s timer set above.
        GameHost.Wait(1.2f);
        Assert.True(alone == null);
        Assert.True(sectumsempra == null);
        Assert.False(emit.emit);
        Assert.True(delayed.emit);
        Assert.True(breakable._Effect.GetComponent<EllipsoidParticleEmitter>().emit);
        // Fade is expected to bring the sprite's alpha to 0, compared to two decimal places.
        Assert.Equal(0f, fade.GetComponent<SpriteRenderer>().color.a, 2);
        Assert.True(audio.volume < 1f);
        Assert.Equal(2f, move.transform.localPosition.y, 2);
        Assert.Equal(3f, trophy.transform.position.x, 2);
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[3];
        ps.GetParticles(particles);
        Assert.Equal(-5f, particles[0].velocity.y);

        // Destroy takes effect at the end of a frame, so the wait is needed before checking;
        // Unity's == null is true for destroyed objects.
        UnityEngine.Object.Destroy(parent);
        UnityEngine.Object.Destroy(vibrate.gameObject);
        GameHost.Wait(1.2f);
        Assert.True(feather == null);
        Assert.True(deer == null);
        Assert.Contains("[device] vibrate cancel", Out.ToString());

        // A fresh Animator has Move at 0, so -1 shows that OnStateExit set it.
        Animator anim = new GameObject("Gesture").AddComponent<Animator>();
        new TutorState().OnStateExit(anim, new AnimatorStateInfo(), 0);
        Assert.Equal(-1, anim.GetInteger("Move"));
    }
}
