/*
 * Batches many sprite elements into one mesh drawn by a single MeshRenderer. Callers pass elements
 * to AcceptSpriteElements, which only marks the component dirty. On the next Update,
 * OnBeforeDrawSprites runs, then DrawSprites rebuilds the shared mesh from each element's sprite
 * geometry, scaled and offset. The material takes the texture of the first usable element. Sprite
 * geometry is cached in a static list keyed by instance id, so every instance shares it. Sorting
 * and color are pushed to the renderer when they change, and Dispose destroys only what Initialize
 * created.
 */
namespace RenmeTra.Components.Graphic {
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(MeshRenderer))] [RequireComponent(typeof(MeshFilter))]
public class SpriteGroupCanvas : MonoBehaviour {
	/// <summary>
	/// Caps how many elements are read per draw; with 6000 accepted elements only the first 5000
	/// reach the mesh.
	/// </summary>
	private static int MaxDrawCell = 5000;
	public struct VerticesInfo {
		public int InstanceId;
		public Vector2[] Verteces;
		public ushort[] Triangles;
		public Vector2[] Uvs;

		public VerticesInfo(Sprite sprite) {
			this.InstanceId = sprite.GetInstanceID();
			this.Verteces = sprite.vertices;
			this.Triangles = sprite.triangles;
			this.Uvs = sprite.uv;
		}
	}
	[SerializeField] protected int sortingOrder;
	[SerializeField] protected string sortingLayerName;
	[SerializeField] protected Color color = Color.white;
	private bool isDirty;
	private SpriteElement[] acceptedSpriteElements;
	private MeshRenderer meshRenderer;
	private MeshFilter meshFilter;
	private Color beforeColor = Color.white;
	private Material createdMaterial;
	private Mesh createdMesh;

	/// <summary>
	/// Shared by all instances and searched linearly; Dispose on any one instance empties it for
	/// all.
	/// </summary>
	private static readonly List<VerticesInfo> spritVerticesCaches = new List<VerticesInfo>();

	public MeshRenderer MeshRenderer {
		get {
			return meshRenderer ?? (meshRenderer = this.GetComponent<MeshRenderer>());
		}
	}

	private MeshFilter MeshFilter {
		get {
			return meshFilter ?? (meshFilter = this.GetComponent<MeshFilter>());
		}
	}

	public string SortingLayerName {
		get {
			return this.sortingLayerName;
		}
		set {
			this.sortingLayerName = value;
			this.SetupRenderer();
		}
	}

	public int SortingOrder {
		get {
			return this.sortingOrder;
		}
		set {
			this.sortingOrder = value;
			this.SetupRenderer();
		}
	}

	public Color Color {
		get {
			return this.color;
		}
		set {
			this.color = value;
			this.SetupRenderer();
		}
	}

	/// <summary>
	/// On a miss, the sprite's vertex, triangle and uv arrays are read once and kept, so later
	/// lookups by the same instance id return that first snapshot.
	/// </summary>
	private static VerticesInfo GetVerticesInfoFromCache(Sprite sprite) {
		int id = sprite.GetInstanceID();
		for (int i = 0, len = spritVerticesCaches.Count; i < len; i++) {
			if (spritVerticesCaches[i].InstanceId == id) {
				return spritVerticesCaches[i];
			}
		}

		VerticesInfo info = new VerticesInfo(sprite);
		spritVerticesCaches.Add(info);
		return info;
	}

	private void OnEnable() {
		this.SetupRenderer();
	}

	/// <summary>
	/// The list is copied, whereas the array overload keeps the caller's array, whose contents are
	/// read at the next Update.
	/// </summary>
	public void AcceptSpriteElements(List<SpriteElement> spriteElements) {
		this.acceptedSpriteElements = spriteElements.ToArray();
		this.SetDirty();
	}

	public void AcceptSpriteElements(SpriteElement[] spriteElements) {
		this.acceptedSpriteElements = spriteElements;
		this.SetDirty();
	}

	public void SetDirty() {
		this.isDirty = true;
	}

	public void ClearAllSprites() {
		this.acceptedSpriteElements = null;
		if (this.MeshRenderer != null && this.MeshRenderer.sharedMaterial != null) {
			this.MeshRenderer.sharedMaterial.mainTexture = null;
		}
		this.SetDirty();
	}

	private void SetupRenderer() {
		if (this.MeshRenderer.sharedMaterial != null) {
			this.MeshRenderer.sharedMaterial.color = this.color;
			this.beforeColor = this.color;
		}
		this.MeshRenderer.sortingOrder = this.sortingOrder;
		this.MeshRenderer.sortingLayerName = this.sortingLayerName;
	}

	protected virtual void OnBeforeDrawSprites() { }

	private void DrawSprites() {
		this.Initialize();
		// Cleared first so that, with no accepted elements, the mesh ends up empty.
		this.MeshFilter.sharedMesh.Clear();
		if (this.acceptedSpriteElements != null) {
			Texture2D texture = null;
			int maxIndex = Mathf.Min(this.acceptedSpriteElements.Length, MaxDrawCell);
			// Count required items.
			int totalColorCount = 0;
			int totalVertexCount = 0;
			int totalIndexCount = 0;
			int totalUVsCount = 0;
			// The first pass only sums lengths, so the combined buffers can be allocated once at
			// their exact size; null elements or sprites are skipped in both passes alike.
			for (int i = 0; i < maxIndex; i++) {
				SpriteElement element = this.acceptedSpriteElements[i];
				if (element == null || element.Sprite == null) {
					continue;
				}
				VerticesInfo info = GetVerticesInfoFromCache(element.Sprite);
				totalColorCount += info.Verteces.Length;
				totalVertexCount += info.Verteces.Length;
				totalIndexCount += info.Triangles.Length;
				totalUVsCount += info.Uvs.Length;
			}

			// Initialize temporary mesh buffers.
			Color[] tempColors = new Color[totalColorCount];
			Vector3[] tempVertexes = new Vector3[totalVertexCount];
			int[] tempIndexes = new int[totalIndexCount];
			Vector2[] tempUvs = new Vector2[totalUVsCount];
			int indexOffset = 0;
			for (int i = 0, tempVertexIndex = 0, tempUVsIndex = 0, tempColorIndex = 0, tempIndexesIndex = 0; i < maxIndex; i++) {
				SpriteElement element = this.acceptedSpriteElements[i];
				if (element == null || element.Sprite == null) {
					continue;
				}
				else if (texture == null) {
					texture = element.Sprite.texture;
				}
				VerticesInfo info = GetVerticesInfoFromCache(element.Sprite);
				Color[] colors = new Color[info.Verteces.Length];
				Vector3[] vertices = new Vector3[info.Verteces.Length];
				int[] triangles = new int[info.Triangles.Length];
				Vector2[] uvs = info.Uvs;
				for (int j = 0; j < info.Verteces.Length; j++) {
					// Local vertex times scale plus position, flat at z 0: vertex (0.5, -0.5) with
					// scale (2, 2) and position (10, 0) gives (11, -1, 0).
					vertices[j] = new Vector3(info.Verteces[j].x * element.Scale.x + element.Position.x, info.Verteces[j].y * element.Scale.y + element.Position.y, 0);
					colors[j] = element.SpriteColor;
				}
				// Each sprite's triangle indices are shifted past the vertices already written: a
				// first quad using 0..3 sets the offset to 4, so the next quad's 0..3 become 4..7.
				int maxTriangleIndex = 0;
				for (int j = 0; j < info.Triangles.Length; j++) {
					int triangleIndex = info.Triangles[j] + indexOffset;
					maxTriangleIndex = Mathf.Max(maxTriangleIndex, triangleIndex);
					triangles[j] = triangleIndex;
					if (j >= info.Triangles.Length - 1) {
						indexOffset = maxTriangleIndex + 1;
					}
				}
				Array.Copy(vertices, 0, tempVertexes, tempVertexIndex, vertices.Length);
				Array.Copy(triangles, 0, tempIndexes, tempIndexesIndex, triangles.Length);
				Array.Copy(uvs, 0, tempUvs, tempUVsIndex, uvs.Length);
				Array.Copy(colors, 0, tempColors, tempColorIndex, colors.Length);
				tempVertexIndex += vertices.Length;
				tempIndexesIndex += triangles.Length;
				tempUVsIndex += uvs.Length;
				tempColorIndex += colors.Length;
			}
			this.MeshFilter.sharedMesh.vertices = tempVertexes;
			this.MeshFilter.sharedMesh.triangles = tempIndexes;
			this.MeshFilter.sharedMesh.uv = tempUvs;
			this.MeshFilter.sharedMesh.colors = tempColors;
			// Only the first usable element's texture is set, so every sprite in the mesh samples
			// from that one texture.
			if (texture != null) {
				this.MeshRenderer.sharedMaterial.mainTexture = texture;
			}
		}
		this.SetupRenderer();
		// Elements are dropped after each draw, so a later SetDirty without a new
		// AcceptSpriteElements call yields an empty mesh.
		this.acceptedSpriteElements = null;
	}

	private void Initialize() {
		// A Sprites/Default material and a new mesh are made only when none is assigned, and are
		// remembered so that Dispose can destroy them.
		if (this.MeshRenderer.sharedMaterial == null) {
			this.MeshRenderer.sharedMaterial = this.createdMaterial = new Material(Shader.Find("Sprites/Default"));
		}
		if (this.MeshFilter.sharedMesh == null) {
			this.MeshFilter.sharedMesh = this.createdMesh = new Mesh();
		}
	}

	public void Dispose() {
		this.isDirty = false;
		this.acceptedSpriteElements = null;
		spritVerticesCaches.Clear();
		// Only what Initialize created is destroyed; an assigned material or mesh stays.
		Destroy(this.createdMaterial);
		Destroy(this.createdMesh);
		this.meshFilter = null;
		this.meshRenderer = null;
	}

	protected virtual void Update() {
		if (this.isDirty) {
			// The hook runs before the rebuild, so a subclass can still call AcceptSpriteElements
			// and have those elements drawn this frame.
			this.OnBeforeDrawSprites();
			this.DrawSprites();
			this.isDirty = false;
		}

		// Catches a color changed on the serialized field without the setter. Because
		// SetupRenderer records beforeColor only when a material exists, this check repeats every
		// frame until one does.
		if (this.beforeColor != this.color) {
			this.SetupRenderer();
		}
	}

	protected virtual void OnDestroy() {
		this.Dispose();
	}
}
}
