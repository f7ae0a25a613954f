// Stand-in for the Unity engine's particles as plain data holders: nothing is drawn; emitted particles only move by their velocity and age out.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position, velocity;
			public float lifetime, startLifetime, size, rotation;
			public Color32 color;
		}

		readonly List<Particle> _particles = new List<Particle>();
		float _agedTo;

		public bool enableEmission { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public float playbackSpeed { get; set; } = 1f;
		// True from Play until Stop; nothing is emitted on its own meanwhile.
		public bool isPlaying { get; private set; }
		public int particleCount { get { Age(); return _particles.Count; } }

		public void Play(bool withChildren = true) { isPlaying = true; ForChildren(withChildren, p => p.isPlaying = true); }
		public void Stop(bool withChildren = true) { isPlaying = false; ForChildren(withChildren, p => p.isPlaying = false); }
		public bool IsAlive(bool withChildren = true)
		{
			bool alive = isPlaying || particleCount > 0;
			ForChildren(withChildren, p => alive |= p.IsAlive(false));
			return alive;
		}

		public void Emit(Particle particle) { Age(); _particles.Add(particle); }
		// With Unity's default start values: at this object, still, 5 s lifetime, size 1, white.
		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
				Emit(new Particle { position = transform.position, startLifetime = 5f, lifetime = 5f, size = 1f, color = new Color32(255, 255, 255, 255) });
		}
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color) =>
			Emit(new Particle { position = position, velocity = velocity, size = size, startLifetime = lifetime, lifetime = lifetime, color = color });

		public int GetParticles(Particle[] particles)
		{
			Age();
			int n = System.Math.Min(particles.Length, _particles.Count);
			_particles.CopyTo(0, particles, 0, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			_particles.Clear();
			for (int i = 0; i < size; i++) if (particles[i].lifetime > 0f) _particles.Add(particles[i]);
		}

		// Brings the particles up to the current game time: they move by their velocity and die when their lifetime runs out.
		void Age()
		{
			float dt = (Time.time - _agedTo) * playbackSpeed;
			_agedTo = Time.time;
			if (dt <= 0f) return;
			for (int i = _particles.Count - 1; i >= 0; i--)
			{
				var p = _particles[i];
				p.lifetime -= dt;
				p.position += p.velocity * dt;
				if (p.lifetime > 0f) _particles[i] = p; else _particles.RemoveAt(i);
			}
		}

		void ForChildren(bool withChildren, System.Action<ParticleSystem> action)
		{
			if (!withChildren) return;
			for (int i = 0; i < transform.childCount; i++)
				foreach (var p in Descendants(transform.GetChild(i))) action(p);
		}

		static IEnumerable<ParticleSystem> Descendants(Transform t)
		{
			var p = t.GetComponent<ParticleSystem>();
			if (p != null) yield return p;
			for (int i = 0; i < t.childCount; i++)
				foreach (var c in Descendants(t.GetChild(i))) yield return c;
		}
	}

	public class ParticleEmitter : Component
	{
		public float maxEnergy { get; set; }
	}
}
