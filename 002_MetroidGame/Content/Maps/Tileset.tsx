<?xml version="1.0" encoding="UTF-8"?>
<!-- The tileset every room uses (firstgid 1, so a tile's gid is its code). Tileset.png is made by
     the game's debug tileset generator (DebugCommandsEnabled, F6 in gameplay). -->
<tileset version="1.10" name="Tileset" tilewidth="24" tileheight="24" tilecount="400" columns="10">
 <image source="Tileset.png" width="240" height="960"/>
</tileset>
