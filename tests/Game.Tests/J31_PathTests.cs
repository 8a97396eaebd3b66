/*
 * Tests path following and path networks. The helpers build endpoint transforms, FyPath
 * components, a network asset whose collection registers the paths, and a follower set to manual
 * follow. Paths meet by sharing an endpoint Transform, as ab and bc share b. Each test drives
 * frames through EngineDriver and then checks positions, speeds, fired events, clipped curve
 * geometry, closest-path queries and routes.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class J31_PathTests : GameTest
{
	static Transform Point(string name, Vector3 at)
	{
		var t = new GameObject(name).transform;
		t.position = at;
		return t;
	}

	static FyPath Path(Transform a, Transform b)
	{
		var path = new GameObject(a.name + b.name).AddComponent<FyPath>();
		path.m_EndPointA = a;
		path.m_EndPointB = b;
		return path;
	}

	static FyPathNetworkAsset Network(params FyPath[] paths)
	{
		var collection = Asset<FyCollectionAsset>();
		collection.m_TypeName = "FyPath";
		foreach (FyPath p in paths) collection.Register(p.gameObject);
		var network = Asset<FyPathNetworkAsset>();
		network.m_PathCollection = collection;
		return network;
	}

	static FyPathFollower Follower(FyPath start, FyPathNetworkAsset network)
	{
		var follower = new GameObject("Follower").AddComponent<FyPathFollower>();
		follower.m_StartingPath.SetToValue(start);
		follower.m_PathNetwork = network;
		// Every follower here uses MANUAL and is sent on its way by calling Goto.
		follower.m_FollowMethod = FyPathFollower.FollowMethod.MANUAL;
		return follower;
	}

	static int PoolSize(FyPathNetworkAsset network)
	{
		// Reads the network's private node pool by reflection and takes its Count, so a test can
		// tell whether a repeated route search grew the pool.
		object pool = BootScene.Get(network, "m_aNodeDataPool");
		return (int)pool.GetType().GetProperty("Count").GetValue(pool);
	}

	/// <summary>
	/// Allows 0.001 units of difference and puts both vectors in the failure message.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual); }

	[Fact]
	public void J31_Goto_FollowsTheNetworkRouteToTheTargetAndFiresItsEvents()
	{
		// A to B runs along x and B to C along z, and the shared B is what joins ab to bc.
		Transform a = Point("A", Vector3.zero), b = Point("B", new Vector3(4f, 0f, 0f)), c = Point("C", new Vector3(4f, 0f, 4f));
		FyPath ab = Path(a, b), bc = Path(b, c);
		FyPathFollower follower = Follower(ab, Network(ab, bc));
		var pathEvent = new GameObject("Halfway").AddComponent<FyPathEvent>();
		pathEvent.m_Path = bc;
		pathEvent.m_PathLocation = 0.5f;
		int fired = 0;
		pathEvent.m_Event = Event(() => fired++);
		// The halfway event is reached through a second collection on the same network, typed
		// "FyPathEvent" just as the path collection is typed "FyPath".
		follower.m_PathNetwork.m_EventCollection = Asset<FyCollectionAsset>();
		follower.m_PathNetwork.m_EventCollection.m_TypeName = "FyPathEvent";
		follower.m_PathNetwork.m_EventCollection.Register(pathEvent.gameObject);
		// One frame lets the new components start before Goto is called.
		EngineDriver.Step();

		// The follower starts on ab and the target is the far end of bc, so reaching it takes the
		// network's route across B.
		follower.Goto(c);
		Assert.True(EngineDriver.RunUntil(() => !follower.IsFollowing()));
		Assert.Same(bc, follower.GetCurrentPath());
		Near(c.position, follower.transform.position);
		// The event fires exactly once, because the follower passes bc's midpoint once on its way
		// to C.
		Assert.Equal(1, fired);
	}

	[Fact]
	public void J31_Goto_BrakesOnlyWithinTheStoppingDistance()
	{
		FyPath path = Path(Point("A", Vector3.zero), Point("B", new Vector3(10f, 0f, 0f)));
		// A null network is enough because the start and the target lie on the same path.
		FyPathFollower follower = Follower(path, null);
		EngineDriver.Step();

		follower.Goto(path.m_EndPointB);
		float before = 10f, distance = 10f;
		// before keeps the distance from the previous poll. The distance < 9 clause skips the
		// first frames, where the speed is also below m_MovementSpeed while the follower speeds up
		// from rest.
		EngineDriver.RunUntil(() =>
		{
			before = distance;
			distance = 10f - follower.transform.position.x;
			return follower.GetCurrentMovementSpeed() < follower.m_MovementSpeed && distance < 9f;
		});
		// Braking starts within 2.5 u/s at 10 u/s^2 stopping distance, v^2 / 2a = 0.3125 units.
		Assert.InRange(before, 0.27f, 0.3125f);
		Assert.True(EngineDriver.RunUntil(() => !follower.IsFollowing()));
		Near(path.m_EndPointB.position, follower.transform.position);
	}

	[Fact]
	public void J31_StopThenGotoInOneFrame_StillMovesOnceAFrame()
	{
		FyPath path = Path(Point("A", Vector3.zero), Point("B", new Vector3(10f, 0f, 0f)));
		FyPathFollower follower = Follower(path, null);
		EngineDriver.Step();
		follower.Goto(path.m_EndPointB);
		// Ten 0.1 s steps bring the follower up to full speed well short of B.
		EngineDriver.Step(10, 0.1f);

		// Stop is followed at once by Goto, with no frame in between.
		follower.Stop();
		follower.Goto(path.m_EndPointB);
		float x = follower.transform.position.x;
		EngineDriver.Step(0.1f);
		// At 2.5 u/s, one 0.1 s step moves about 0.25 units, and a doubled move of about 0.5 would
		// fall outside the range.
		Assert.InRange(follower.transform.position.x - x, 0.2f, 0.26f);
	}

	[Fact]
	public void J31_IntersectClip_EvaluatesAndMeasuresTheClippedCurve()
	{
		FyPath path = Path(Point("A", Vector3.zero), Point("B", new Vector3(10f, 0f, 0f)));
		// Clip radii of 2 at each end of the 10-unit segment leave the curve from x = 2 to x = 8,
		// so t 0 and t 1 land there and the length is 8 - 2 = 6.
		path.m_ClipRadii = new Vector2(2f, 2f);
		path.m_ClipStyleA = path.m_ClipStyleB = FyPath.ClipStyle.INTERSECT;

		Near(new Vector3(2f, 0f, 0f), path.GetPoint(0f));
		Near(new Vector3(8f, 0f, 0f), path.GetPoint(1f));
		Assert.Equal(6f, path.GetLength(), 3);
		// t starts at -1 so the test can see it written. The origin's nearest curve point is
		// (2,0,0) at t 0, a squared distance of 2 * 2 = 4.
		float t = -1f;
		Assert.Equal(4f, path.PointDistanceSquared(ref t, Vector3.zero), 3);
		Assert.Equal(0f, t, 3);
		// The ray runs down the y axis at x = 0, so its closest approach is again 2 units from
		// (2,0,0), squared 4.
		Assert.Equal(4f, path.RayDistanceSquared(ref t, new Ray(new Vector3(0f, 1f, 0f), Vector3.down)), 3);
	}

	[Fact]
	public void J31_Network_ClosestPathMeasuresPathsNothingHasEvaluated()
	{
		FyPath near = Path(Point("A", Vector3.zero), Point("B", new Vector3(4f, 0f, 0f)));
		FyPath far = Path(Point("C", new Vector3(0f, 5f, 0f)), Point("D", new Vector3(4f, 5f, 0f)));
		// far is registered before near, so the answer cannot come from registration order alone.
		FyPathNetworkAsset network = Network(far, near);

		// (1,1,0) is 1 unit above (1,0,0) on near, a quarter of near's 4-unit length, so t is
		// 0.25. far is 4 units away.
		Assert.Equal(1f, network.GetPathClosestTo(out FyPath hit, out float t, new Vector3(1f, 1f, 0f)), 3);
		Assert.Same(near, hit);
		Assert.Equal(0.25f, t, 3);
		// The ray along +z from (3,5,-1) passes through (3,5,0) on far, which gives a distance of
		// 0.
		Assert.Equal(0f, network.GetPathClosestTo(out hit, out t, new Ray(new Vector3(3f, 5f, -1f), Vector3.forward)), 3);
		Assert.Same(far, hit);
	}

	[Fact]
	public void J31_Network_RoutesPastADeadEndSpurAndReusesItsPooledNodes()
	{
		// T-X, then a dead-end spur X-Y that looks closer than X-Z, which leads on to the source Z-W.
		Transform t = Point("T", new Vector3(-4f, 0f, 0f)), x = Point("X", Vector3.zero), y = Point("Y", new Vector3(0f, 0f, 1f));
		Transform z = Point("Z", new Vector3(3f, 0f, 0f)), w = Point("W", new Vector3(3f, 0f, 3f));
		FyPath tx = Path(t, x), xy = Path(x, y), xz = Path(x, z), zw = Path(z, w);
		FyPathNetworkAsset network = Network(tx, xy, xz, zw);
		// Sixteen slots leave room to spare for the three-path route, and count says how many are
		// filled.
		var route = new FyPath[16];

		// The search starts at the middle of zw and heads toward T. Y is about 4.1 units from T
		// against 7 for Z, but xy leads nowhere, so the route must be zw, xz, tx.
		Assert.True(network.GetConnections(zw, 0.5f, t, route, out int count));
		Assert.Equal(new[] { zw, xz, tx }, route[..count]);
		// The pool size after the first search is the baseline, and the repeated search must not
		// grow it.
		int pooled = PoolSize(network);
		Assert.True(network.GetConnections(zw, 0.5f, t, route, out count));
		Assert.Equal(new[] { zw, xz, tx }, route[..count]);
		Assert.Equal(pooled, PoolSize(network));

		xy.m_ClipRadii = new Vector2(0f, 1f);   // now a spur locked at Y
		Assert.True(network.GetConnections(zw, 0.5f, t, route, out count));
		Assert.Equal(new[] { zw, xz, tx }, route[..count]);
	}
}
