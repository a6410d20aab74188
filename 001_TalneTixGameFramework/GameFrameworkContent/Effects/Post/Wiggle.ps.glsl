varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec2 uv = vTexCoord0.xy;
    uv += sin(uv.yx * gRepeatFactor * 6.2831853 + gTimer * gSpeed) * gAmplitude;
    gl_FragColor = texture2D(SpriteTex, uv) * vFrontColor;
}
