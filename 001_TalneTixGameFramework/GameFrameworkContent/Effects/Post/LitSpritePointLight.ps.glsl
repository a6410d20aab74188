varying vec4 vFrontColor;
varying vec4 vTexCoord0;

vec3 StoredNormal(vec4 texel)
{
    vec2 xy = texel.xy * 2.0 - 1.0;
    return vec3(xy, sqrt(max(0.0, 1.0 - dot(xy, xy))));
}

void main()
{
    vec2 screen = gLightPositionTopLeft + vTexCoord0.xy * gLightSize;
    vec4 diffuse = texture2D(DiffuseTex, screen);
    vec3 normal = StoredNormal(texture2D(NormalTex, screen));
    vec2 fromLight = texture2D(LightDirectionTex, vTexCoord0.xy).xy * 2.0 - 1.0;
    float intensity = texture2D(LightIntensityTex, vTexCoord0.xy).r;
    // The light hangs a little in front of the sprites, so texels right under it face it.
    vec3 toLight = normalize(vec3(-fromLight * (1.0 - intensity), 0.5));
    float lambert = max(0.0, dot(normal, toLight));
    gl_FragColor = vec4(diffuse.rgb * gLightColor.rgb * gLightColor.w * intensity * lambert, diffuse.a);
}
