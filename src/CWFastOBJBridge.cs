/*
 * Loads Wavefront OBJ meshes through a native parser and copies the results into managed Unity
 * arrays. TryLoad picks a backend from the static Backend field, using MacBundle when that field
 * is None, and calls the native Load. On success it copies the flat float and index buffers into a
 * MeshData through CopyNative, then returns the native buffers through FreeNative. Both backends
 * share the NativeMeshData struct declared in CWFastOBJNativeWindows as their interop layout. When
 * a load fails, the native error text is fetched, with a fixed fallback when the plugin gives
 * none.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Native CWFastOBJ bridge.
/// </summary>
public static class CWFastOBJBridge
{
    /// <summary>
    /// Managed copy of one mesh: positions, uvs and normals hold one entry per vertex when present,
    /// while uvs and normals stay null when the native data lacks them. The remaining fields carry
    /// the native face and triangle counts, the byte count and the timings.
    /// </summary>
    public struct MeshData
    {
        public Vector3[] positions;
        public Vector2[] uvs;
        public Vector3[] normals;
        public int[] indices;
        public bool hasUvs;
        public bool hasNormals;
        public int sourceFaces;
        public int generatedTriangles;
        public long byteCount;
        public double readMilliseconds;
        public double parseMilliseconds;
    }

    public static CWFastOBJBackend Backend;

    static CWFastOBJBackend Resolve()
    {
        if (Backend != CWFastOBJBackend.None) return Backend;
        return CWFastOBJBackend.MacBundle;
    }

    /// <summary>
    /// Loads a Wavefront OBJ from disk through the native CWFastOBJ plugin.
    /// Returns false and sets error on failure.
    /// </summary>
    public static bool TryLoad(string path, out MeshData meshData, out string error)
    {
        meshData = default(MeshData);
        error = null;

        CWFastOBJBackend be = Resolve();
        if (be == CWFastOBJBackend.None)
        {
            error = "No CWFastOBJ backend for this platform.";
            return false;
        }

        CWFastOBJNativeWindows.NativeMeshData nativeData;
        int ok;
        // Exceptions from the native call, such as a missing library or entry point, become the
        // error string instead of propagating.
        try
        {
            switch (be)
            {
                case CWFastOBJBackend.MacBundle:   ok = CWFastOBJNativeMac.Load(path, out nativeData); break;
                case CWFastOBJBackend.WindowsDLL: ok = CWFastOBJNativeWindows.Load(path, out nativeData); break;
                default:
                    error = "No CWFastOBJ backend selected.";
                    return false;
            }
        }
        catch (Exception e)
        {
            error = e.Message;
            return false;
        }

        // Only 1 counts as success; any other value yields the native error message, or
        // GetLastError's fallback text.
        if (ok != 1)
        {
            error = GetLastError(be);
            return false;
        }

        try
        {
            // CopyNative copies everything into managed arrays before finally returns the native
            // buffers, so the returned MeshData holds no native pointers.
            meshData = CopyNative(nativeData);
            return meshData.positions != null && meshData.indices != null;
        }
        finally
        {
            FreeNative(be, ref nativeData);
        }
    }

    public static string GetVersion()
    {
        IntPtr p;
        switch (Resolve())
        {
            case CWFastOBJBackend.MacBundle:   p = CWFastOBJNativeMac.Version(); break;
            case CWFastOBJBackend.WindowsDLL: p = CWFastOBJNativeWindows.Version(); break;
            default:                         p = IntPtr.Zero; break;
        }
        return p != IntPtr.Zero ? Marshal.PtrToStringAnsi(p) : string.Empty;
    }

    /// <summary>
    /// Native positions and normals are flat float arrays of three floats per vertex, and uvs of
    /// two: with vertexCount 2, six position floats are read and positions[1] takes floats 3, 4 and
    /// 5.
    /// </summary>
    static MeshData CopyNative(CWFastOBJNativeWindows.NativeMeshData nativeData)
    {
        var result = new MeshData();
        result.hasUvs = nativeData.hasUvs == 1;
        result.hasNormals = nativeData.hasNormals == 1;
        result.sourceFaces = nativeData.sourceFaces;
        result.generatedTriangles = nativeData.generatedTriangles;
        result.byteCount = nativeData.byteCount;
        result.readMilliseconds = nativeData.readMilliseconds;
        result.parseMilliseconds = nativeData.parseMilliseconds;

        var vertices = new float[nativeData.vertexCount * 3];
        Marshal.Copy(nativeData.positions, vertices, 0, vertices.Length);
        result.positions = new Vector3[nativeData.vertexCount];
        for (int i = 0, v = 0; i < result.positions.Length; i++, v += 3)
            result.positions[i] = new Vector3(vertices[v], vertices[v + 1], vertices[v + 2]);

        // UVs and normals are copied only when their flag is 1 and their pointer is set; otherwise
        // the field stays null.
        if (result.hasUvs && nativeData.uvs != IntPtr.Zero)
        {
            var tex = new float[nativeData.vertexCount * 2];
            Marshal.Copy(nativeData.uvs, tex, 0, tex.Length);
            result.uvs = new Vector2[nativeData.vertexCount];
            for (int i = 0, v = 0; i < result.uvs.Length; i++, v += 2)
                result.uvs[i] = new Vector2(tex[v], tex[v + 1]);
        }

        if (result.hasNormals && nativeData.normals != IntPtr.Zero)
        {
            var normals = new float[nativeData.vertexCount * 3];
            Marshal.Copy(nativeData.normals, normals, 0, normals.Length);
            result.normals = new Vector3[nativeData.vertexCount];
            for (int i = 0, v = 0; i < result.normals.Length; i++, v += 3)
                result.normals[i] = new Vector3(normals[v], normals[v + 1], normals[v + 2]);
        }

        // Indices are copied as they are, indexCount entries, without any remapping.
        result.indices = new int[nativeData.indexCount];
        Marshal.Copy(nativeData.indices, result.indices, 0, result.indices.Length);
        return result;
    }

    static void FreeNative(CWFastOBJBackend backend, ref CWFastOBJNativeWindows.NativeMeshData nativeData)
    {
        switch (backend)
        {
            case CWFastOBJBackend.MacBundle:   CWFastOBJNativeMac.Free(ref nativeData); break;
            case CWFastOBJBackend.WindowsDLL: CWFastOBJNativeWindows.Free(ref nativeData); break;
        }
    }

    static string GetLastError(CWFastOBJBackend backend)
    {
        IntPtr p;
        switch (backend)
        {
            case CWFastOBJBackend.MacBundle:   p = CWFastOBJNativeMac.GetLastError(); break;
            case CWFastOBJBackend.WindowsDLL: p = CWFastOBJNativeWindows.GetLastError(); break;
            default:                         p = IntPtr.Zero; break;
        }
        var msg = p == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(p);
        // A null or empty native message is replaced by a fixed text, so this method returns a
        // non-empty string.
        return string.IsNullOrEmpty(msg) ? "CWFastOBJ native load failed." : msg;
    }
}

public static class CWFastOBJNativeMac
{
    const string LIB = "CWFastOBJ";

    /// <summary>
    /// The path is marshalled as UTF-8 so that non-ASCII file names reach the parser intact, and
    /// every entry point uses the Cdecl convention.
    /// </summary>
    [DllImport(LIB, EntryPoint = "CWFastOBJ_Load", CallingConvention = CallingConvention.Cdecl)]
    static extern int CWFastOBJ_Load([MarshalAs(UnmanagedType.LPUTF8Str)] string path,
                                     out CWFastOBJNativeWindows.NativeMeshData data);

    [DllImport(LIB, EntryPoint = "CWFastOBJ_Free", CallingConvention = CallingConvention.Cdecl)]
    static extern void CWFastOBJ_Free(ref CWFastOBJNativeWindows.NativeMeshData data);

    [DllImport(LIB, EntryPoint = "CWFastOBJ_GetLastError", CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr CWFastOBJ_GetLastError();

    [DllImport(LIB, EntryPoint = "CWFastOBJ_Version", CallingConvention = CallingConvention.Cdecl)]
    static extern IntPtr CWFastOBJ_Version();

    public static int Load(string path, out CWFastOBJNativeWindows.NativeMeshData data) => CWFastOBJ_Load(path, out data);
    public static void Free(ref CWFastOBJNativeWindows.NativeMeshData data) => CWFastOBJ_Free(ref data);
    public static IntPtr GetLastError() => CWFastOBJ_GetLastError();
    public static IntPtr Version() => CWFastOBJ_Version();
}

/// <summary>
/// Load returns 0 with zeroed data here, and GetLastError returns IntPtr.Zero, so TryLoad fails
/// with the fallback message "CWFastOBJ native load failed."
/// </summary>
public static class CWFastOBJNativeWindows
{
    /// <summary>
    /// Both backends pass this by out and ref to the native Load and Free, so its field order and
    /// types must match the native struct.
    /// </summary>
    public struct NativeMeshData
    {
        public IntPtr positions;
        public IntPtr uvs;
        public IntPtr normals;
        public IntPtr indices;
        public int vertexCount;
        public int indexCount;
        public int hasUvs;
        public int hasNormals;
        public int sourceFaces;
        public int generatedTriangles;
        public long byteCount;
        public double readMilliseconds;
        public double parseMilliseconds;
    }

    public static int Load(string path, out NativeMeshData data)
    {
        data = default(NativeMeshData);
        return 0;
    }

    public static void Free(ref NativeMeshData data)
    {
    }

    public static IntPtr GetLastError() => IntPtr.Zero;
    public static IntPtr Version() => IntPtr.Zero;
}
