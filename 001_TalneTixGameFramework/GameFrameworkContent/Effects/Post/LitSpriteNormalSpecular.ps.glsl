varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec4 normalTexel = texture2D(SpriteTex, vTexCoord0.xy);
    vec2 normal = normalTexel.xy * 2.0 - 1.0;
    float specular = texture2D(SpecularTex, vTexCoord0.xy).r;
    // A sprite drawn turned 90 degrees clockwise (z = -1) turns its normals with it; flips
    // mirror them.
    if (gNormalScale.z < 0.0)
        normal = vec2(-normal.y, normal.x);
    normal *= gNormalScale.xy;
    if (gSillhouetteOnly)
    {
        normal = vec2(0.0, 0.0);
        specular = 0.0;
    }
    gl_FragColor = vec4(normal * 0.5 + 0.5, specular, normalTexel.a * vFrontColor.a);
}
