// The vertex shader of every model material and of the shadow pass: the model's vertex, skinned
// by up to four bones (SKINNED) or placed by the instance's world rows (INSTANCED, stream 1:
// BlendWeight0-3 are the rows, BlendWeight4 the tint), into world space and on to the screen.
varying vec4 vWorldPosition;
varying vec4 vNormal;
varying vec4 vTangent;
varying vec4 vTexCoord;
varying vec4 vTint;
varying vec4 vClipPosition;

vec4 Transform(vec4 v, vec4 row0, vec4 row1, vec4 row2, vec4 row3)
{
    return v.x * row0 + v.y * row1 + v.z * row2 + v.w * row3;
}

void main()
{
    vec4 position = vec4(vs_position.xyz, 1.0);
    vec4 normal = vec4(vs_normal.xyz, 0.0);
    vec4 tangent = vec4(vs_tangent.xyz, 0.0);
#ifdef SKINNED
    mat4 skin = gSkinXfs(int(vs_indices.x)) * vs_weights.x + gSkinXfs(int(vs_indices.y)) * vs_weights.y
              + gSkinXfs(int(vs_indices.z)) * vs_weights.z + gSkinXfs(int(vs_indices.w)) * vs_weights.w;
    position = position * skin;
    normal = normal * skin;
    tangent = tangent * skin;
#endif
    position = position * gWorldXf;
    normal = normal * gWorldXf;
    tangent = tangent * gWorldXf;
    vTint = vec4(1.0);
#ifdef INSTANCED
    position = Transform(position, vs_row0, vs_row1, vs_row2, vs_row3);
    normal = Transform(normal, vs_row0, vs_row1, vs_row2, vs_row3);
    tangent = Transform(tangent, vs_row0, vs_row1, vs_row2, vs_row3);
    vTint = vs_instanceTint;
#endif
    vWorldPosition = position;
    vNormal = normal;
    vTangent = tangent;
    vTexCoord = vs_texCoord;
#ifdef SHADOW_PASS
    gl_Position = position * gLightViewProjXf;
#else
    gl_Position = position * gViewProjXf;
#endif
    vClipPosition = gl_Position;
    POS_FIXUP
}
