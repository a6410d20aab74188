// The pixel shader of the model materials. TEXTURE takes the colour from gColorTex, NORMAL_MAP
// bends the normal by gNormalTex, LIT adds the ambient, directional and two point lights with
// specular highlights, REFLECT mixes in the environment cube, SHADOWS darkens what the cascaded
// shadow maps hide from the directional light.
varying vec4 vWorldPosition;
varying vec4 vNormal;
varying vec4 vTangent;
varying vec4 vTexCoord;
varying vec4 vTint;
varying vec4 vClipPosition;

#ifdef LIT
vec3 PointLight(vec4 color, vec3 position, float range, vec3 normal, vec3 toEye)
{
    vec3 toLight = position - vWorldPosition.xyz;
    float attenuation = clamp(1.0 - length(toLight) / max(range, 0.0001), 0.0, 1.0);
    toLight = normalize(toLight);
    float specular = pow(max(dot(reflect(-toLight, normal), toEye), 0.0), max(gSpecularPower, 1.0)) * gSpecularAmount;
    return color.rgb * color.a * attenuation * (max(dot(normal, toLight), 0.0) + specular);
}
#endif

#ifdef SHADOWS
float ShadowDepth(int cascade, vec2 uv)
{
    if (cascade == 0) return texture2D(ShadowTex0, uv).r;
    if (cascade == 1) return texture2D(ShadowTex1, uv).r;
    if (cascade == 2) return texture2D(ShadowTex2, uv).r;
    return texture2D(ShadowTex3, uv).r;
}

float Shadow(vec3 eye)
{
    float depth = distance(eye, vWorldPosition.xyz);
    for (int i = 0; i < 4; i++)
    {
        if (i >= gShadowCascadeCount)
            break;
        if (depth <= gShadowCascadeDepths(i) || i == gShadowCascadeCount - 1)
        {
            vec4 light = vWorldPosition * gDirectional0ViewProjXfs(i);
            vec3 projected = light.xyz / light.w;
            vec2 uv = vec2(projected.x * 0.5 + 0.5, 0.5 - projected.y * 0.5);
            if (uv.x < 0.0 || uv.x > 1.0 || uv.y < 0.0 || uv.y > 1.0)
                return 1.0;
            return projected.z - 0.002 > ShadowDepth(i, uv) ? 0.35 : 1.0;
        }
    }
    return 1.0;
}
#endif

void main()
{
    vec4 color = gTint * vTint;
#ifdef TEXTURE
    color *= texture2D(ColorTex, vTexCoord.xy);
#endif
    if (color.a < gAlphaDiscardThreshold)
        discard;
#ifdef LIT
    vec3 normal = normalize(vNormal.xyz);
#ifdef NORMAL_MAP
    vec3 tangent = normalize(vTangent.xyz - normal * dot(vTangent.xyz, normal));
    vec3 bump = texture2D(NormalTex, vTexCoord.xy).xyz * 2.0 - 1.0;
    normal = normalize(bump.x * tangent + bump.y * cross(normal, tangent) + bump.z * normal);
#endif
    // The camera's position is the translation of the inverse view.
    mat4 viewInverse = gViewIXf;
    vec3 eye = vec3(viewInverse[0].w, viewInverse[1].w, viewInverse[2].w);
    vec3 toEye = normalize(eye - vWorldPosition.xyz);
    // The light direction points towards the light, as ShadowManager places the light there.
    vec3 toLight = normalize(gDirectional0Dir);
    float specular = pow(max(dot(reflect(-toLight, normal), toEye), 0.0), max(gSpecularPower, 1.0)) * gSpecularAmount;
    vec3 directional = gDirectional0Color.rgb * gDirectional0Color.a * (max(dot(normal, toLight), 0.0) + specular);
#ifdef SHADOWS
    directional *= Shadow(eye);
#endif
    vec3 light = gAmbientColor.rgb * gAmbientColor.a + directional
        + PointLight(gPoint0Color, gPoint0Pos, gPoint0Range, normal, toEye)
        + PointLight(gPoint1Color, gPoint1Pos, gPoint1Range, normal, toEye);
    color.rgb *= light;
#ifdef REFLECT
    vec3 reflected = reflect(-toEye, normal);
    color.rgb = mix(color.rgb, textureCube(EnvironmentTex, reflected).rgb, gReflectivity);
#endif
#endif
    gl_FragColor = color;
}
