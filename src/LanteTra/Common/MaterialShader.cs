namespace LanteTra.Common
{
    /// <summary>
    /// Kind of car paint material; the value indexes the paint shader cache (Paint.shaderCach).
    /// </summary>
    public enum MaterialShader
    {
        gloss = 0,
        metallic = 1,
        pearl = 2,
        matte = 3,
        carbon = 4,
        glass = 5,
        chrome = 6,
        anodized = 7
    }
}
