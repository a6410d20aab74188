varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
    vec4 color = texture2D(SpriteTex, vTexCoord0.xy);
    if (gSillhouetteOnly)
        gl_FragColor = vec4(vFrontColor.rgb, color.a * vFrontColor.a);
    else
        gl_FragColor = color * vFrontColor;
}
