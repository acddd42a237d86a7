namespace dorrono.unity.Obj
{
    /// <summary>
    /// Zero-based indices of one face corner into the vertex, uv and normal lists; -1 means absent.
    /// </summary>
    public struct FaceIndices
    {
        public int vi;
        public int vu;
        public int vn;
    }
}
