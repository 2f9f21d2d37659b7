/*
 * Builds a 2D light polygon as a mesh each frame around a light that follows the player. It
 * gathers every PolygonCollider2D in the scene and turns their edges, plus a ring of radius range,
 * into wall lines. It then casts three rays at each nearby corner and ring point and keeps each
 * ray's closest hit. The hits, sorted by angle, are fanned into triangles around the light. Start
 * must first obtain the mesh, and extractVertices must run before addCircleMesh because it creates
 * the lines list that addCircleMesh appends to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// Start and Update also run in the editor, so the light mesh is rebuilt while the scene is being
/// edited.
/// </summary>
[ExecuteInEditMode]

public class dynLight : MonoBehaviour {

    /// <summary>
    /// A segment from a to b; for rays, b lies one unit from a along the ray's direction.
    /// </summary>
    public class Line
    {
        public Vector2 a;
        public Vector2 b;

        public Line(Vector2 _a, Vector2 _b)
        {
            a = _a;
            b = _b;
        }
    }

    /// <summary>
    /// A ray hit: param is the ray parameter, equal to the distance from the light because rays
    /// have unit length, and NaN means no hit; angle is the ray's angle in radians.
    /// </summary>
    public struct intersect
    {
        public float x;
        public float y;
        public float param;
        public float angle;
    }

    public Transform player;

    public float range = 10.0f;
    /// <summary>
    /// Number of points on the ring that bounds the light; 6 makes a hexagon whose corners lie at
    /// distance range.
    /// </summary>
    public int segments = 6;

    public bool printangle;

    public PolygonCollider2D[] allPolyCollider;
    List<Line> lines;
    List<float> angles;
    List<Vector2> vertices;
    List<intersect> intersectList;

    /// <summary>
    /// Angle offset in radians for the two extra rays cast beside each corner, so one can slip past
    /// the corner and hit the wall behind it.
    /// </summary>
    public float angleDistance = 0.0001f;
    Mesh lightMesh;

    void Start()
    {
        printangle = false;
        MeshFilter mf = GetComponent<MeshFilter>();
        if (mf == null)
        {
            return;
        }

        // An existing shared mesh is reused; otherwise a new one is created and assigned to the
        // MeshFilter.
        lightMesh = mf.sharedMesh;
        if (lightMesh == null)
        {
            lightMesh = new Mesh();
            mf.sharedMesh = lightMesh;
        }


        lightMesh.name = "Light Mesh";
        lightMesh.Clear();
        lightMesh.MarkDynamic();

    }

    // Update is called once per frame
    void Update()
    {
        Vector3 newPosition = transform.position;
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            newPosition.x -= 0.1f;
        }
        if (Input.GetKey(KeyCode.RightArrow))
        {
            newPosition.x += 0.1f;
        }
        if (Input.GetKey(KeyCode.UpArrow))
        {
            newPosition.y += 0.1f;
        }
        if (Input.GetKey(KeyCode.DownArrow))
        {
            newPosition.y -= 0.1f;
        }
        if (Input.GetKeyDown(KeyCode.A))
        {
            printangle = true;
        }
        transform.position = newPosition;
        // The final position follows the player at z 3, and every ray and vertex below is measured
        // from here.
        transform.position = new Vector3(player.position.x, player.position.y, 3f);
        calculateDynamicLighting();
    }

    public void calculateDynamicLighting()
    {
        allPolyCollider = getAllCollider();
        vertices = extractVertices(allPolyCollider);
        addCircleMesh(vertices);
        angles = new List<float>();
        for (int i = 0; i < vertices.Count; i++)
        {
            
            // Atan2 returns the angle from the light in radians between -π and π; a point 1 right
            // and 1 up gives π/4, and rays are cast at π/4 - 0.0001, π/4 and π/4 + 0.0001.
            float angle = Mathf.Atan2(vertices[i].y - transform.position.y, vertices[i].x - transform.position.x);
            angles.Add(angle - angleDistance);
            angles.Add(angle);
            angles.Add(angle + angleDistance);
        }

        intersectList = new List<intersect>();
        for (int id = 0; id < angles.Count; id++)
        {
            float angle = angles[id];
            float dx = Mathf.Cos(angle);
            float dy = Mathf.Sin(angle);

            // The second point is one unit from the light, so getIntersection's T1 is the distance
            // to the hit.
            Line ray = new Line(new Vector2(transform.position.x, transform.position.y), new Vector2(transform.position.x + dx, transform.position.y + dy));
            intersect closestIntersect,tempIntersect;
            closestIntersect.x = closestIntersect.y = closestIntersect.param = float.NaN;
            closestIntersect.angle = 0f;
            tempIntersect.x = tempIntersect.y = tempIntersect.param = float.NaN;
            tempIntersect.angle = 0f;
            for (int i = 0; i < lines.Count; i++)
            {
                tempIntersect = getIntersection(ray, lines[i]);
                if (float.IsNaN(tempIntersect.param))
                {
                    continue;
                }
                // Keeps the smallest param, which is the nearest wall along this ray; the first
                // valid hit replaces the NaN start value.
                if (float.IsNaN(closestIntersect.param) || tempIntersect.param < closestIntersect.param)
                {
                    closestIntersect = tempIntersect;
                }
            }

            if (float.IsNaN(closestIntersect.param))
            {
                continue;
            }


            closestIntersect.angle = angle;
            intersectList.Add(closestIntersect);

            if (intersectList.Count == 0)
            {
                return;
            }
        }

        // Descending angle orders the hits clockwise around the light, so neighbouring entries are
        // neighbouring points on the polygon's edge.
        List<intersect> sortedIntersectList = intersectList.OrderByDescending(x => x.angle).ToList<intersect>();

        Vector3[] tempVertices = new Vector3[sortedIntersectList.Count + 1];
        // Vertex 0 is the fan centre at the light itself, and the hit points are shifted to be
        // relative to the light's position.
        tempVertices[0] = Vector3.zero;
        for (int i = 0; i < sortedIntersectList.Count; i++)
        {
            tempVertices[i + 1] = new Vector3(sortedIntersectList[i].x - transform.position.x, sortedIntersectList[i].y - transform.position.y, 0f);
        }

        lightMesh.Clear();
        lightMesh.vertices = tempVertices;

        //setting uv's
        Vector2[] uvs = new Vector2[tempVertices.Length];
        // UVs copy each vertex's x and y, so texture coordinates match offsets from the light in
        // world units.
        for (int i = 0; i < tempVertices.Length; i++)
        {
            uvs[i] = new Vector2(tempVertices[i].x, tempVertices[i].y);
        }
        lightMesh.uv = uvs;

        int[] tempTriangles = new int[sortedIntersectList.Count*3];
        // Each triangle joins the centre, hit vertex i + 1 and hit vertex i + 2, and the last one
        // closes from hit vertex n back to hit vertex 1.
        for (int i = 0; i < sortedIntersectList.Count; i++)
        {
            tempTriangles[i * 3] = 0;
            tempTriangles[i * 3 + 1] = i + 1;
            if (i == sortedIntersectList.Count - 1)
            {
                tempTriangles[i * 3 + 2] = 1;
            }
            else
            {
                tempTriangles[i * 3 + 2] = i + 2;
            }
        }
        lightMesh.triangles = tempTriangles;
        lightMesh.RecalculateBounds();
        lightMesh.RecalculateNormals();
    }

    public void addCircleMesh(List<Vector2> vertices)
    {
        List<Vector2> circleVertices = new List<Vector2>();
        for (int i = 0; i < segments; i++)
        {
            // Converts point i's angle to radians; with 6 segments, 60° becomes about 1.047, and %
            // 360 leaves these values unchanged because they never reach 2π.
            float angle = (360.0f / segments * i) * (Mathf.PI / 180.0f) % 360.0f;
            float addX = Mathf.Cos(angle) * range;
            float addY = Mathf.Sin(angle) * range;
            circleVertices.Add(new Vector2(addX + transform.position.x, addY + transform.position.y));
        }

        //create lines

        for (int i = 0; i < circleVertices.Count; i++)
        {
            // The last ring point joins back to the first, closing the ring so every ray meets at
            // least one of its edges.
            if (i == circleVertices.Count - 1)
            {
                lines.Add(new Line(circleVertices[i], circleVertices[0]));
            }
            else
            {
                lines.Add(new Line(circleVertices[i], circleVertices[i + 1]));
            }
            // Ring points lie exactly at range, so they always become ray targets.
            vertices.Add(circleVertices[i]);
        }
    }

    public PolygonCollider2D[] getAllCollider()
    {
        // Searches all active PolygonCollider2D objects in the scene on every call.
        return UnityEngine.Object.FindObjectsOfType(typeof(PolygonCollider2D)) as PolygonCollider2D[];
    }

    public List<Vector2> extractVertices(PolygonCollider2D[] collider)
    {
        List<Vector2> vertices = new List<Vector2>();
        lines = new List<Line>();
        for (int count = 0; count < collider.Length; count++)
        {
            PolygonCollider2D mesh = collider[count];
            Vector2[] tempVertices = mesh.points;
            for (int i = 0; i < tempVertices.Length; i++)
            {
                // Collider points are local to the collider; TransformPoint moves them into world
                // space.
                Vector3 p = mesh.transform.TransformPoint(tempVertices[i]);

                // Only corners within range become ray targets, but every edge of every collider
                // still becomes a wall line.
                if (Vector2.Distance(p, transform.position) <= range)
                {
                    vertices.Add(new Vector2(p.x, p.y));
                }
            }
            assembleLines(tempVertices, mesh, lines);
        }

        return vertices;
    }

    public void assembleLines(Vector2[] vertices, PolygonCollider2D mesh, List<Line> lines)
    {
        for (int i = 0; i < vertices.Length; i++)
        {
            // The last point joins the first, closing the collider's outline.
            if (i == vertices.Length - 1)
            {
                lines.Add(new Line(mesh.transform.TransformPoint(vertices[i]), mesh.transform.TransformPoint(vertices[0])));
            }
            else
            {
                lines.Add(new Line(mesh.transform.TransformPoint(vertices[i]), mesh.transform.TransformPoint(vertices[i + 1])));
            }
        }
    }

    /// <summary>
    /// Solves ray.a + T1·rdir = segment.a + T2·sdir; a hit needs T1 ≥ 0, meaning in front of the
    /// light, and 0 ≤ T2 ≤ 1, meaning on the segment. Otherwise param stays NaN.
    /// </summary>
    public intersect getIntersection(Line ray, Line segment)
    {
        intersect pos;
        pos.x = float.NaN;
        pos.y = float.NaN;
        pos.param = float.NaN;
        pos.angle = 0.0f;

        float r_px = ray.a.x;
        float r_py = ray.a.y;
        float r_dx = ray.b.x - ray.a.x;
        float r_dy = ray.b.y - ray.a.y;
        float s_px = segment.a.x;
        float s_py = segment.a.y;
        float s_dx = segment.b.x - segment.a.x;
        float s_dy = segment.b.y - segment.a.y;


        float r_mag = Mathf.Sqrt(r_dx * r_dx + r_dy * r_dy);
        float s_mag = Mathf.Sqrt(s_dx * s_dx + s_dy * s_dy);

        // A ray pointing the same way as the segment, with equal unit directions, has no single
        // crossing point, so it returns no hit.
        if (r_dx / r_mag == s_dx / s_mag && r_dy / r_mag == s_dy / s_mag)
        {
            return pos;
        }
        // With a light at (0,0), direction (1,0) and a segment from (2,-1) to (2,1), T2 = -1 / -2
        // = 0.5 and T1 = (2 + 0 - 0) / 1 = 2, so the hit is (2,0) at distance 2.
        float T2 = (r_dx * (s_py - r_py) + r_dy * (r_px - s_px)) / (s_dx * r_dy - s_dy * r_dx);
        float T1 = (s_px + s_dx * T2 - r_px) / r_dx;

        if (T1 < 0)
        {
            return pos;
        }
        if (T2 < 0 || T2 > 1)
        {
            return pos;
        }

        pos.x = r_px + r_dx * T1;
        pos.y = r_py + r_dy * T1;
        pos.param = T1;

        return pos;
    }

}
