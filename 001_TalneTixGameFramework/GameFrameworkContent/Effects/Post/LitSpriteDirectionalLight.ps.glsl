varying vec4 vFrontColor;
varying vec4 vTexCoord0;

vec3 StoredNormal(vec4 texel)
{
    vec2 xy = texel.xy * 2.0 - 1.0;
    return vec3(xy, sqrt(max(0.0, 1.0 - dot(xy, xy))));
}

void main()
{
    vec4 diffuse = texture2D(DiffuseTex, vTexCoord0.xy);
    vec4 normalTexel = texture2D(NormalTex, vTexCoord0.xy);
    vec3 normal = StoredNormal(normalTexel);
    // The direction travels across the screen (y down) and into it, so the way to the light
    // is back along x and y and out towards the viewer.
    vec3 toLight = normalize(vec3(-gLightDirection.x, -gLightDirection.y, abs(gLightDirection.z)));
    float lambert = max(0.0, dot(normal, toLight));
    vec3 light = gAmbientColor.rgb * gAmbientColor.w + gLightColor.rgb * gLightColor.w * lambert;
    vec3 specular = gLightColor.rgb * gLightColor.w * normalTexel.b * pow(lambert, 16.0);
    gl_FragColor = vec4(diffuse.rgb * light + specular, diffuse.a);
}
