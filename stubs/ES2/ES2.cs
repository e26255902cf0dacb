// Stand-in for Easy Save 2 (ES2): saves lists and PNG images as files under
// Application.persistentDataPath, in a binary format of its own (a list is its count and then its items,
// each written by the ES2Type registered for its type in ES2TypeManager.types, which ES2Init fills).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class ES2
{
    static string PathOf(string name)
    {
        return Path.Combine(Application.persistentDataPath, name);
    }

    public static bool Exists(string name)
    {
        return File.Exists(PathOf(name));
    }

    public static void Save<T>(List<T> list, string name)
    {
        // Written in memory first, so a failing item leaves the old file whole.
        MemoryStream stream = new MemoryStream();
        ES2Writer writer = new ES2Writer(stream);
        writer.Write(list);
        writer.Flush();
        WriteFile(name, stream.ToArray());
    }

    public static List<T> LoadList<T>(string name)
    {
        using (FileStream stream = OpenFile(name))
        {
            return new ES2Reader(stream).ReadList<T>();
        }
    }

    public static void SaveImage(Texture2D texture, string name)
    {
        WriteFile(name, texture.EncodeToPNG());
    }

    public static Texture2D LoadImage(string name)
    {
        byte[] png;
        using (FileStream stream = OpenFile(name))
        {
            png = new byte[stream.Length];
            stream.ReadExactly(png);
        }
        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(png))
            throw new InvalidDataException("ES2.LoadImage: \"" + name + "\" is not a PNG image.");
        return texture;
    }

    public static void Delete(string name)
    {
        string path = PathOf(name);
        if (File.Exists(path))
            File.Delete(path);
    }

    static void WriteFile(string name, byte[] bytes)
    {
        string path = PathOf(name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }

    static FileStream OpenFile(string name)
    {
        string path = PathOf(name);
        if (!File.Exists(path))
            throw new FileNotFoundException("ES2: no saved file \"" + name + "\" in " + Application.persistentDataPath, path);
        return File.OpenRead(path);
    }
}

public abstract class ES2Type
{
    public int key;
    public Type type;

    protected ES2Type(Type type)
    {
        this.type = type;
    }

    public abstract void Write(object data, ES2Writer writer);
    public abstract object Read(ES2Reader reader);
}

public static class ES2TypeManager
{
    public static Dictionary<Type, ES2Type> types = new Dictionary<Type, ES2Type>();

    internal static ES2Type GetES2Type(Type type)
    {
        ES2Type es2Type;
        if (types == null || !types.TryGetValue(type, out es2Type))
            throw new InvalidOperationException("ES2: no ES2Type is registered for " + type.FullName
                + " (ES2TypeManager.types is built by ES2Init.Init).");
        return es2Type;
    }
}

public sealed class ES2Writer
{
    internal readonly BinaryWriter writer;

    public ES2Writer(Stream stream)
    {
        writer = new BinaryWriter(stream);
    }

    public void Write<T>(T value)
    {
        ES2TypeManager.GetES2Type(typeof(T)).Write(value, this);
    }

    // A null list is written as count -1.
    public void Write<T>(List<T> list)
    {
        if (list == null)
        {
            writer.Write(-1);
            return;
        }
        ES2Type es2Type = ES2TypeManager.GetES2Type(typeof(T));
        writer.Write(list.Count);
        foreach (T item in list)
            es2Type.Write(item, this);
    }

    internal void Flush()
    {
        writer.Flush();
    }
}

public sealed class ES2Reader
{
    internal readonly BinaryReader reader;

    public ES2Reader(Stream stream)
    {
        reader = new BinaryReader(stream);
    }

    public T Read<T>()
    {
        return (T)ES2TypeManager.GetES2Type(typeof(T)).Read(this);
    }

    public List<T> ReadList<T>()
    {
        int count = reader.ReadInt32();
        if (count < 0)
            return null;
        ES2Type es2Type = ES2TypeManager.GetES2Type(typeof(T));
        List<T> list = new List<T>(count);
        for (int i = 0; i < count; i++)
            list.Add((T)es2Type.Read(this));
        return list;
    }
}
