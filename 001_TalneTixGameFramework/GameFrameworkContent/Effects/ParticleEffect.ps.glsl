varying vec4 vColor;
varying vec4 vTexCoord;

void main()
{
    gl_FragColor = texture2D(ParticleTex, vTexCoord.xy) * vColor;
}
