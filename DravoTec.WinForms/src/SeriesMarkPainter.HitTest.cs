/*
 * Finds what chart element lies under a mouse position. FindHitObject first tries the axes and
 * panes, then lets the gallery type answer, then walks the data points: each point gets a
 * marker-box test and a band test from HitTestMarker before the pixel-detect check. The point it
 * finds becomes a PointTrackObject. If no point is found, the search falls back to axes, panes and
 * titles. CreateDetectGraphics sets up a one-pixel canvas for pixel detection, and PaneEnumerator
 * yields the drawing rectangle of each visible pane.
 */
using System;
using System.Drawing;
using System.Collections;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms{
internal sealed partial class SeriesMarkPainter:PaintMarkBase{
private IUIObject CreateLayoutObject(bool detectPoints,int x,int y,bool checkAxes){
System.Drawing.Rectangle[]margins=this.m_scaleInfo.GetMarginsArray();
IUIObject obj=null;
// Here the axes and panes are tested with the flag false, while CreateDetectObject uses true.
// Titles are only tried when point detection is off.
if(checkAxes&&!IsStyle(ChartStyles.OnlyChart)){
obj=dataSeries.AxesX.HitTestAxes(this,margins,x,y,false);
if(obj!=null)return obj;
obj=dataSeries.Panes.FindUIObject(this,margins,x,y,false);
if(obj!=null)return obj;
}
if(detectPoints)return null;
if(!dataSeries.ShouldSerializeTitles())return null;
return dataSeries.Titles.HitTest(this,margins);
}private IUIObject CreateDetectObject(bool detectPoints,int x,int y,bool checkAxes){
// Both tests are skipped when checkAxes is false or the chart is drawn alone, and the result is
// then null.
if(!checkAxes||IsStyle(ChartStyles.OnlyChart))return null;
System.Drawing.Rectangle[]margins=this.m_scaleInfo.GetMarginsArray();IUIObject obj=null;
obj=dataSeries.AxesX.HitTestAxes(this,margins,x,y,true);
if(obj!=null)return obj;
obj=dataSeries.Panes.FindUIObject(this,margins,x,y,true);
if(obj!=null)return obj;
return null;
}private IUIObject FindHitObject(bool detectPoints,int x,int y,ref System.Drawing.Point point){
IUIObject obj=null;
bool hit=false;
obj=CreateDetectObject(detectPoints,x,y,true);
if(obj!=null)return obj;
GlobalAttributes allSeries=this.dataSeries.AllSeries;
IGalleryTypeHitTest hitTest=allSeries.GalleryType as IGalleryTypeHitTest;
if(hitTest!=null){
// If the gallery's own test succeeds without an object, the point loop still runs. If the test
// fails, point detection is turned off.
if(hitTest.HitTest(allSeries.GalleryIndex,this,x,y,out obj)){
if(obj!=null)return obj;
}
else detectPoints=false;
}
this.isStacked=baseAttributes.stacked!=Stacked.No||this.m_scaleInfo.m_multiStacked;
int series=-1;int pointIndex=-1;
bool stackedHit=false;
if(detectPoints){
bool hitInStack=false;
// Setting the value count to zero skips the loop, so NoDetect galleries never match a point.
if((m_dwTypeProp&GalleryProp.NoDetect)!=0)m_nValues=0;
while(m_nValues!=0){
BeginLoop();
int size;
// The half-width of the square test box: the marker size for centred markers, 2 for connected
// lines, and otherwise 0, which skips the box test.
if((this.m_dwTypeProp&(GalleryProp.Marker|GalleryProp.Centered))==(GalleryProp.Marker|GalleryProp.Centered)&&m_attributesThis.markerShape!=MarkerShape.None)size=m_attributesThis.markerSize;
else if(m_bConnected)size=2;
else size=0;
m_bHitMarker=hit=false;
if(size==0||m_scaleInfo.m_data.IsHidden(m_currentSeries,m_currentPoint))hit=!m_bConnected;
else{
GetPointPos();
System.Drawing.Point markerPos=m_engine3D.Project(ref m_p3DMarker);
// For example, a marker at (100,50) with size 4 matches x from 96 to 104 and y from 46 to 54.
if(x>markerPos.X+size||x<markerPos.X-size||y>markerPos.Y+size||y<markerPos.Y-size){
if(!m_bConnected)m_bPaint=false;
}
else m_bHitMarker=hit=true;
}
if(m_bPaint&&!m_scaleInfo.m_bUseXData){
System.Drawing.Rectangle bounds;
m_bPaint=HitTestMarker(point,false,out bounds,false);
}
int loopX,loopY;
PaintPoints(out loopX,out loopY);
if(m_bHitMarker||DetectCheck()){
// Unstacked charts stop at the first match. Stacked charts keep scanning, so later series override
// earlier ones. Once a marker has been hit in the current series, later band-only matches there do
// not replace its point index.
if(!isStacked){
series=m_currentSeriesAttributes;
pointIndex=m_currentPoint;
break;
}
if(series!=m_currentSeries||m_bHitMarker||!hitInStack){
pointIndex=m_currentPoint;
stackedHit=hit;
}
series=m_currentSeriesAttributes;
ResetDetect();
if(m_bHitMarker)hitInStack=true;
}
EndLoop(loopX,loopY);
}
}
// No point was found, so layout elements are tested with the original coordinates.
if(series<0||pointIndex<0)return CreateLayoutObject(detectPoints,x,y,true);
if(isStacked)hit=stackedHit;
m_attributesThis.galleryType.Reset();
if(m_bConnected){
hit=hit||m_currentPoint==m_firstPoint;
// For a connected line hit between points, the track moves to the previous point when points
// advance forward.
if(!hit&&m_pointSign>0)pointIndex=m_currentPoint-1;
}
PointTrackObject track=new PointTrackObject(dataSeries,series,pointIndex,hit,trackContext);
System.Drawing.Rectangle rect=System.Drawing.Rectangle.Empty;
if(hit){
System.Drawing.Point markerPos=m_engine3D.Project(ref m_p3DMarker);
int width,height;
if((this.m_dwTypeProp&(GalleryProp.Marker|GalleryProp.Centered))==(GalleryProp.Marker|GalleryProp.Centered)){
width=height=m_attributesThis.markerSize;
}
else{
// The band half-width is the slot width split among the side-by-side series. For example, a width
// of 40 with 2 series gives 10, and the height is 3. In horizontal charts the two are swapped.
width=this.m_xyWidth/(this.m_scaleInfo.m_nSideBySide*2);
height=3;
if(m_scaleInfo.m_bHorizontal)DrawingHelpers.SwapInts(ref width,ref height);
}
// The rectangle is centred on the marker and is twice the half-sizes. A marker size of 4 at
// (100,50) gives (96,46,8,8).
rect=new System.Drawing.Rectangle(markerPos.X-width,markerPos.Y-height,width*2,height*2);
}
track.SetTrackState(rect,m_dwTypeProp,m_attributesThis.markerSize);
return track;}
public bool HitTestMarker(System.Drawing.Point point,bool getBounds,out System.Drawing.Rectangle bounds,bool useControlRect){
int distance=m_scaleInfo.m_xyDist;
if(!uniformDistance)distance=m_axisX.GetDistance(distance,m_currentPoint);
int size;
// The last visible point of a connected series gets a band one pixel wide. Any other point gets
// one slot plus one pixel.
if(m_currentPoint==m_scaleInfo.m_nScrollPos+m_scaleInfo.m_nNumMark-1&&(m_dwTypeProp&GalleryProp.Connected)!=0)size=1;
else size=distance+1;
if((m_dwTypeProp&GalleryProp.Connected)!=0){
// The sign of a connected band is flipped by the point direction, and flipped again while
// detecting.
if((m_pointSign<0&&!this.m_bDetecting)||(m_pointSign>0&&this.m_bDetecting))size=-size;
}
RECT area=useControlRect?m_scaleInfo.m_rcControl:m_scaleInfo.m_rcChart;
if(getBounds){
// Bounds requests recompute the point position at depth 0 with the full z-depth, instead of using
// the position left by the paint loop.
m_xyIndex=GetMarkerPos(m_currentSeries,m_currentPoint,out m_dXValue);
m_p3DMarker.z=0;
m_zWidth=this.m_scaleInfo.m_zMax;
}
int pos=this.m_xyIndex;
// Centred, unconnected points start half a slot back. For example, index 110, distance 20 and
// xSign 1 give pos 100, so a vertical band covers 100 to 121.
if((m_dwTypeProp&GalleryProp.Centered)!=0&&(m_dwTypeProp&GalleryProp.Connected)==0)pos-=m_scaleInfo.m_xSign*distance/2;
RECT rc=new RECT();
if(IsFlag(AttributesFlags.Show3D)){
Point3D[]corners=new Point3D[8];
// The starting extremes are flipped so that the first projected corner sets every edge.
rc.left=20000;
rc.top=20000;
rc.right=0;
rc.bottom=0;
if(m_scaleInfo.m_bHorizontal){
corners[0].x=area.left;
corners[0].y=pos;
corners[0].z=m_p3DMarker.z;
corners[1].x=corners[0].x;
corners[1].y=corners[0].y-size;
corners[1].z=corners[0].z;
corners[2].x=corners[0].x;
corners[2].y=corners[0].y;
corners[2].z=corners[0].z+m_zWidth;
corners[3].x=corners[1].x;
corners[3].y=corners[1].y;
corners[3].z=corners[2].z;
corners[4].x=area.right;
corners[4].y=corners[0].y;
corners[4].z=corners[0].z;
corners[5].x=area.right;
corners[5].y=corners[1].y;
corners[5].z=corners[1].z;
corners[6].x=area.right;
corners[6].y=corners[2].y;
corners[6].z=corners[2].z;
corners[7].x=area.right;
corners[7].y=corners[3].y;
corners[7].z=corners[3].z;
}
else{
corners[0].x=pos;
corners[0].y=area.top;
corners[0].z=m_p3DMarker.z;
corners[1].x=corners[0].x+size;
corners[1].y=corners[0].y;
corners[1].z=corners[0].z;
corners[2].x=corners[0].x;
corners[2].y=corners[0].y;
corners[2].z=corners[0].z+m_zWidth;
corners[3].x=corners[1].x;
corners[3].y=corners[1].y;
corners[3].z=corners[2].z;
corners[4].x=corners[0].x;
corners[4].y=area.bottom;
corners[4].z=corners[0].z;
corners[5].x=corners[1].x;
corners[5].y=corners[4].y;
corners[5].z=corners[1].z;
corners[6].x=corners[2].x;
corners[6].y=corners[4].y;
corners[6].z=corners[2].z;
corners[7].x=corners[3].x;
corners[7].y=corners[4].y;
corners[7].z=corners[3].z;
}
int k=0;
while(k<8){
System.Drawing.Point pt=m_engine3D.Project(ref corners[k]);
if(pt.X>rc.right)rc.right=pt.X;
if(pt.X<rc.left)rc.left=pt.X;
if(pt.Y>rc.bottom)rc.bottom=pt.Y;
if(pt.Y<rc.top)rc.top=pt.Y;
k++;
}
}
else if(m_scaleInfo.m_bHorizontal){
rc.left=area.left;
rc.right=area.right;
rc.bottom=pos;
rc.top=rc.bottom-size;
}
else{
rc.left=pos;
rc.right=pos+size;
rc.top=area.top;
rc.bottom=area.bottom;
}
// In bounds mode the band rectangle is the result and false is returned. Otherwise the result is
// whether the point lies in the band.
if(getBounds){
bounds=(System.Drawing.Rectangle)rc;
return false;
}
bounds=System.Drawing.Rectangle.Empty;
return rc.Contains(point);
}private IGraphicsEx CreateDetectGraphics(int x,int y){
m_bitmapDetect=new System.Drawing.Bitmap(1,1);
// The single pixel starts white before anything is drawn on it.
m_bitmapDetect.SetPixel(0,0,System.Drawing.Color.White);
System.Drawing.Graphics g=System.Drawing.Graphics.FromImage(m_bitmapDetect);
// The translation maps the probed screen point onto pixel (0,0), so only drawing that covers (x,y)
// changes the bitmap.
g.TranslateTransform(-x,-y);
m_xDetect=x;m_yDetect=y;
// Both graphics fields share one wrapper around the detect bitmap.
m_gx=m_gxUtil=new GraphicsEx(g);
m_gx.Smooth=SmoothFlags.None;
return m_gx;}
private partial class PaneEnumerator:IEnumerator,IEnumerable{
public PaneEnumerator(PaneCollection panes,ScaleInfoBase scaleInfo){
this.panes=panes;
paneCount=panes==null?0:panes.Count;
chartRect=(System.Drawing.Rectangle)scaleInfo.m_rcChart;
this.scaleInfo=scaleInfo;
Reset();
}
/// <summary>
/// The enumerator returns itself, so each pass uses up its state. Reusing it needs Reset.
/// </summary>
public IEnumerator GetEnumerator(){
return this;
}
object IEnumerator.Current{
get{return chartRect;}
}
public bool MoveNext(){
while(true){
index++;
if(index>=paneCount)return false;
// With no panes, Reset starts at -2. The first move reaches -1 and yields the whole chart
// rectangle once, and the next move reaches 0 and stops.
if(paneCount<=0)return true;
currentPane=panes[index];
chartRect=currentPane.GetClientArea(scaleInfo);
// Panes with zero proportion are skipped, and their rectangle is not yielded.
if(currentPane.Proportion!=0d)return true;
}
}
public void Reset(){
index=paneCount!=0?-1:-2;
}
public Pane CurrentPane(){
return currentPane;
}
public int Index(){
return index;
}
}}
}
