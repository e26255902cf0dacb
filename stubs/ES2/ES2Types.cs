// Stand-in for Easy Save 2's built-in types (ES2_*), the ones ES2Init registers. Those the game's saves
// go through really write and read; the others exist only so the table can be built and refuse use.
using System;
using UnityEngine;

public sealed class ES2_int : ES2Type
{
    public ES2_int() : base(typeof(int)) { }
    public override void Write(object data, ES2Writer w) { w.writer.Write((int)data); }
    public override object Read(ES2Reader r) { return r.reader.ReadInt32(); }
}

public sealed class ES2_float : ES2Type
{
    public ES2_float() : base(typeof(float)) { }
    public override void Write(object data, ES2Writer w) { w.writer.Write((float)data); }
    public override object Read(ES2Reader r) { return r.reader.ReadSingle(); }
}

// A flag before the text, so null reads back as null.
public sealed class ES2_string : ES2Type
{
    public ES2_string() : base(typeof(string)) { }

    public override void Write(object data, ES2Writer w)
    {
        w.writer.Write(data != null);
        if (data != null)
            w.writer.Write((string)data);
    }

    public override object Read(ES2Reader r)
    {
        return r.reader.ReadBoolean() ? r.reader.ReadString() : null;
    }
}

public sealed class ES2_Vector2 : ES2Type
{
    public ES2_Vector2() : base(typeof(Vector2)) { }

    public override void Write(object data, ES2Writer w)
    {
        Vector2 v = (Vector2)data;
        w.writer.Write(v.x);
        w.writer.Write(v.y);
    }

    public override object Read(ES2Reader r)
    {
        return new Vector2(r.reader.ReadSingle(), r.reader.ReadSingle());
    }
}

public sealed class ES2_Vector3 : ES2Type
{
    public ES2_Vector3() : base(typeof(Vector3)) { }

    public override void Write(object data, ES2Writer w)
    {
        Vector3 v = (Vector3)data;
        w.writer.Write(v.x);
        w.writer.Write(v.y);
        w.writer.Write(v.z);
    }

    public override object Read(ES2Reader r)
    {
        return new Vector3(r.reader.ReadSingle(), r.reader.ReadSingle(), r.reader.ReadSingle());
    }
}

public sealed class ES2_Quaternion : ES2Type
{
    public ES2_Quaternion() : base(typeof(Quaternion)) { }

    public override void Write(object data, ES2Writer w)
    {
        Quaternion q = (Quaternion)data;
        w.writer.Write(q.x);
        w.writer.Write(q.y);
        w.writer.Write(q.z);
        w.writer.Write(q.w);
    }

    public override object Read(ES2Reader r)
    {
        return new Quaternion(r.reader.ReadSingle(), r.reader.ReadSingle(), r.reader.ReadSingle(), r.reader.ReadSingle());
    }
}

public sealed class ES2_Rect : ES2Type
{
    public ES2_Rect() : base(typeof(Rect)) { }

    public override void Write(object data, ES2Writer w)
    {
        Rect rect = (Rect)data;
        w.writer.Write(rect.x);
        w.writer.Write(rect.y);
        w.writer.Write(rect.width);
        w.writer.Write(rect.height);
    }

    public override object Read(ES2Reader r)
    {
        return new Rect(r.reader.ReadSingle(), r.reader.ReadSingle(), r.reader.ReadSingle(), r.reader.ReadSingle());
    }
}

// PNG bytes after their length.
public sealed class ES2_Texture2D : ES2Type
{
    public ES2_Texture2D() : base(typeof(Texture2D)) { }

    public override void Write(object data, ES2Writer w)
    {
        byte[] png = ((Texture2D)data).EncodeToPNG();
        w.writer.Write(png.Length);
        w.writer.Write(png);
    }

    public override object Read(ES2Reader r)
    {
        byte[] png = r.reader.ReadBytes(r.reader.ReadInt32());
        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(png))
            throw new System.IO.InvalidDataException("ES2: a saved Texture2D is not a PNG image.");
        return texture;
    }
}

// The registered types the game never saves: they refuse use.
public abstract class ES2_Unsupported : ES2Type
{
    protected ES2_Unsupported(Type type) : base(type) { }

    /// <summary>
    /// In this stub, saving or loading any type built on this class throws NotSupportedException,
    /// whereas Easy Save 2 writes and reads types such as bool, Color, byte, double and long.
    /// </summary>
    public override void Write(object data, ES2Writer writer)
    {
        throw new NotSupportedException("ES2 stand-in: saving " + type.Name + " is not supported.");
    }

    public override object Read(ES2Reader reader)
    {
        throw new NotSupportedException("ES2 stand-in: loading " + type.Name + " is not supported.");
    }
}

public sealed class ES2_bool : ES2_Unsupported { public ES2_bool() : base(typeof(bool)) { } }
public sealed class ES2_Color : ES2_Unsupported { public ES2_Color() : base(typeof(Color)) { } }
public sealed class ES2_Enum : ES2_Unsupported { public ES2_Enum() : base(typeof(Enum)) { } }
public sealed class ES2_Vector4 : ES2_Unsupported { public ES2_Vector4() : base(typeof(Vector4)) { } }
public sealed class ES2_Mesh : ES2_Unsupported { public ES2_Mesh() : base(typeof(Mesh)) { } }
public sealed class ES2_Color32 : ES2_Unsupported { public ES2_Color32() : base(typeof(Color32)) { } }
public sealed class ES2_Material : ES2_Unsupported { public ES2_Material() : base(typeof(Material)) { } }
public sealed class ES2_Bounds : ES2_Unsupported { public ES2_Bounds() : base(typeof(Bounds)) { } }
public sealed class ES2_Transform : ES2_Unsupported { public ES2_Transform() : base(typeof(Transform)) { } }
public sealed class ES2_BoxCollider : ES2_Unsupported { public ES2_BoxCollider() : base(typeof(BoxCollider)) { } }
public sealed class ES2_CapsuleCollider : ES2_Unsupported { public ES2_CapsuleCollider() : base(typeof(CapsuleCollider)) { } }
public sealed class ES2_SphereCollider : ES2_Unsupported { public ES2_SphereCollider() : base(typeof(SphereCollider)) { } }
public sealed class ES2_MeshCollider : ES2_Unsupported { public ES2_MeshCollider() : base(typeof(MeshCollider)) { } }
public sealed class ES2_byte : ES2_Unsupported { public ES2_byte() : base(typeof(byte)) { } }
public sealed class ES2_sbyte : ES2_Unsupported { public ES2_sbyte() : base(typeof(sbyte)) { } }
public sealed class ES2_char : ES2_Unsupported { public ES2_char() : base(typeof(char)) { } }
public sealed class ES2_decimal : ES2_Unsupported { public ES2_decimal() : base(typeof(decimal)) { } }
public sealed class ES2_double : ES2_Unsupported { public ES2_double() : base(typeof(double)) { } }
public sealed class ES2_long : ES2_Unsupported { public ES2_long() : base(typeof(long)) { } }
public sealed class ES2_short : ES2_Unsupported { public ES2_short() : base(typeof(short)) { } }
public sealed class ES2_uint : ES2_Unsupported { public ES2_uint() : base(typeof(uint)) { } }
public sealed class ES2_ulong : ES2_Unsupported { public ES2_ulong() : base(typeof(ulong)) { } }
public sealed class ES2_ushort : ES2_Unsupported { public ES2_ushort() : base(typeof(ushort)) { } }
public sealed class ES2_Matrix4x4 : ES2_Unsupported { public ES2_Matrix4x4() : base(typeof(Matrix4x4)) { } }
public sealed class ES2_BoneWeight : ES2_Unsupported { public ES2_BoneWeight() : base(typeof(BoneWeight)) { } }
public sealed class ES2_SkinnedMeshRenderer : ES2_Unsupported { public ES2_SkinnedMeshRenderer() : base(typeof(SkinnedMeshRenderer)) { } }
