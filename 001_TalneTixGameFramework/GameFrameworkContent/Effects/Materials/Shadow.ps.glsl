// The shadow pass: the depth from the light, where the material's colour texture is not cut out.
varying vec4 vWorldPosition;
varying vec4 vNormal;
varying vec4 vTangent;
varying vec4 vTexCoord;
varying vec4 vTint;
varying vec4 vClipPosition;

void main()
{
    if (texture2D(ColorTex, vTexCoord.xy).a < 0.5)
        discard;
    gl_FragColor = vec4(vClipPosition.z / vClipPosition.w, 0.0, 0.0, 1.0);
}
