/*
 * Builds the ES2 type table, which maps each saved .NET or Unity type to the ES2Type that writes
 * and reads it, including the game's CarData, DecorateData and a Sprite handler. A scene object
 * runs the registration in Awake, in edit mode as well, and then removes itself in Start.
 */
using UnityEngine;
using System;
using System.ComponentModel;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ES2Init : MonoBehaviour
{
	public void Awake()
	{
		ES2Init.Init();
	}
	
	public void Start()
	{
		// Destroy is not allowed outside play mode, so the editor path destroys immediately.
		if(Application.isEditor)
			DestroyImmediate(gameObject);
		else
			Destroy(gameObject);
	}

	public static void Init()
	{
		// A new dictionary replaces any earlier table, so each call starts from just these
		// entries. CarData's serializer writes DecorateData lists, which need the DecorateData
		// entry here.
		ES2TypeManager.types = new Dictionary<Type, ES2Type>();
		ES2TypeManager.types[typeof(Vector2)] = new ES2_Vector2();
		ES2TypeManager.types[typeof(Vector3)] = new ES2_Vector3();
		ES2TypeManager.types[typeof(Vector4)] = new ES2_Vector4();
		ES2TypeManager.types[typeof(Texture2D)] = new ES2_Texture2D();
		ES2TypeManager.types[typeof(Quaternion)] = new ES2_Quaternion();
		ES2TypeManager.types[typeof(Mesh)] = new ES2_Mesh();
		ES2TypeManager.types[typeof(Color)] = new ES2_Color();
		ES2TypeManager.types[typeof(Color32)] = new ES2_Color32();
		ES2TypeManager.types[typeof(Material)] = new ES2_Material();
		ES2TypeManager.types[typeof(Rect)] = new ES2_Rect();
		ES2TypeManager.types[typeof(Bounds)] = new ES2_Bounds();
		ES2TypeManager.types[typeof(Transform)] = new ES2_Transform();
		ES2TypeManager.types[typeof(BoxCollider)] = new ES2_BoxCollider();
		ES2TypeManager.types[typeof(CapsuleCollider)] = new ES2_CapsuleCollider();
		ES2TypeManager.types[typeof(SphereCollider)] = new ES2_SphereCollider();
		ES2TypeManager.types[typeof(MeshCollider)] = new ES2_MeshCollider();
		ES2TypeManager.types[typeof(bool)] = new ES2_bool();
		ES2TypeManager.types[typeof(byte)] = new ES2_byte();
		ES2TypeManager.types[typeof(char)] = new ES2_char();
		ES2TypeManager.types[typeof(decimal)] = new ES2_decimal();
		ES2TypeManager.types[typeof(double)] = new ES2_double();
		ES2TypeManager.types[typeof(float)] = new ES2_float();
		ES2TypeManager.types[typeof(int)] = new ES2_int();
		ES2TypeManager.types[typeof(long)] = new ES2_long();
		ES2TypeManager.types[typeof(short)] = new ES2_short();
		ES2TypeManager.types[typeof(string)] = new ES2_string();
		ES2TypeManager.types[typeof(uint)] = new ES2_uint();
		ES2TypeManager.types[typeof(ulong)] = new ES2_ulong();
		ES2TypeManager.types[typeof(ushort)] = new ES2_ushort();
		ES2TypeManager.types[typeof(Enum)] = new ES2_Enum();
		ES2TypeManager.types[typeof(Matrix4x4)] = new ES2_Matrix4x4();
		ES2TypeManager.types[typeof(BoneWeight)] = new ES2_BoneWeight();
		ES2TypeManager.types[typeof(SkinnedMeshRenderer)] = new ES2_SkinnedMeshRenderer();
		ES2TypeManager.types[typeof(sbyte)] = new ES2_sbyte();
		ES2TypeManager.types[typeof(DecorateData)] = new ES2UserType_DecorateData();
		ES2TypeManager.types[typeof(Sprite)] = new ES2_Sprite();
		ES2TypeManager.types[typeof(CarData)] = new ES2UserType_CarData();
	}
}

[EditorBrowsable(EditorBrowsableState.Never)]
public sealed class ES2_Sprite : ES2Type
{
	public ES2_Sprite() : base(typeof(Sprite))
	{
		key = 31;
	}

	/// <summary>
	/// Stores the texture, the source rect, a pivot derived from the bounds, the pixels per unit
	/// and the name, in that order.
	/// </summary>
	public override void Write(object data, ES2Writer writer)
	{
		Sprite sprite = (Sprite)data;
		writer.Write(sprite.texture);
		writer.Write(sprite.rect);
		// The pivot is the normalized point of the rect that sits at the local origin. With
		// center.x at 0 the result is 0.5, and with center.x equal to extents.x it is -0.5 + 0.5 =
		// 0, the left edge.
		float pX = -sprite.bounds.center.x / sprite.bounds.extents.x / 2f + 0.5f;
		float pY = -sprite.bounds.center.y / sprite.bounds.extents.y / 2f + 0.5f;
		writer.Write(new Vector2(pX, pY));
		// Pixels per unit: a 200-pixel-wide texture rect spanning 2 world units gives 100.
		writer.Write(sprite.textureRect.width / sprite.bounds.size.x);
		writer.Write(sprite.name);
	}
	
	public override object Read(ES2Reader reader)
	{
		// C# evaluates the arguments left to right, so the reads follow the same order as Write.
		Sprite sprite = Sprite.Create(reader.Read<Texture2D>(), reader.Read<Rect>(), reader.Read<Vector2>(), reader.Read<float>());
		sprite.name = reader.Read<string>();
		return sprite;
	}
}
