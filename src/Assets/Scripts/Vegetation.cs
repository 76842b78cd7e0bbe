/*
 * Scatters vegetation over the Countryside passed to Build. One pine model is built from branch
 * beams and needle cards, merged into two shared meshes, and placed at random spots as many trees.
 * Grass cards are batched into one mesh per grid cell. Bushes get their own card meshes within a
 * distance band of the cross, and reeds with capsule heads ring an elliptical spot. The nested
 * Cards class collects quads through Add and turns them into a Mesh once the batch is filled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalnovan {
public static class Vegetation
{
    /// <summary>
    /// The object is parented with worldPositionStays false, so it sits at the parent's origin.
    /// Mesh and material are assigned as shared assets.
    /// </summary>
    static GameObject Draw(string name,Mesh mesh,Material material,Transform parent)
    {
        GameObject g=new GameObject(name);g.transform.SetParent(parent,false);
        MeshFilter f=g.AddComponent<MeshFilter>();f.sharedMesh=mesh;
        MeshRenderer r=g.AddComponent<MeshRenderer>();r.sharedMaterial=material;
        return g;
    }
    /// <summary>
    /// The cutoff goes into the shader's _Cutoff property, and grass passes .4 instead of the
    /// default .34. Instancing is enabled for the many renderers that share these materials.
    /// </summary>
    static Material Foliage(string texture,Color color,float cutoff=.34f)
    {
        Material m=new Material(Resources.Load<Shader>("Foliage"));m.name=texture;m.mainTexture=Resources.Load<Texture2D>("Art/"+texture);m.color=color;
        m.enableInstancing=true;m.SetFloat("_Cutoff",cutoff);return m;
    }
    public static void Build(Countryside world)
    {
        Material pine=Foliage("PineFoliage",new Color(.83f,.94f,.69f)),grass=Foliage("GrassTuft",new Color(.81f,.88f,.64f),.4f);
        Material bark=world.Mat("Borová kůra",Color.white,"PineBark",.12f);
        // The wood objects serve only as sources for one combined mesh. needles holds every needle
        // card of the single pine model.
        List<GameObject> wood=new List<GameObject>();Cards needles=new Cards();
        wood.Add(Countryside.Beam("Kmen",Vector3.zero,new Vector3(.18f,9f,0),.17f,bark,null));
        for(int level=0;level<10;level++)
        {
            // Each whorl climbs .62 and reaches less far. Level 0 sits at 2.3 with reach 2.7, and
            // level 9 sits at 7.88 with reach .675.
            float height=2.3f+level*.62f,reach=(1-level/12f)*2.7f;
            for(int around=0;around<5;around++)
            {
                // A whorl has five branches 72° apart. Each level is turned a further 1.7 radians,
                // so neighbouring whorls don't line up.
                float angle=around*Mathf.PI*2/5+level*1.7f;
                Vector3 direction=new Vector3(Mathf.Sin(angle),0,Mathf.Cos(angle));
                Vector3 a=new Vector3(0,height,0),b=a+direction*reach+Vector3.up*.34f;
                wood.Add(Countryside.Beam("Větev",a,b,.034f*(1-level/14f),bark,null));
                for(int cluster=0;cluster<5;cluster++)
                {
                    // The clusters sit at t = .22, .41, .60, .79 and .98 along the branch. Cards
                    // shrink slightly toward the tip.
                    float t=.22f+cluster*.19f;
                    Vector3 onBranch=Vector3.Lerp(a,b,t),side=Vector3.Cross(Vector3.up,direction);
                    // ear takes only -1 and 1, mirroring a pair of cards to either side of the
                    // branch.
                    for(int ear=-1;ear<2;ear+=2)
                    {
                        Vector3 right=(side*ear*.7f+direction*.3f).normalized*(.7f-t*.25f),up=(direction*.5f+Vector3.up*.7f).normalized*(1.15f-t*.25f);
                        // The tint moves toward white by level/12, so higher whorls come out
                        // lighter.
                        needles.Add(onBranch-right*.08f,right,up,Color.Lerp(new Color(.63f,.7f,.48f),Color.white,level/12f));
                    }
                }
            }
        }
        CombineInstance[] woodParts=new CombineInstance[wood.Count];
        for(int i=0;i<wood.Count;i++)
        {
            // World matrices are read here, before each temporary object is destroyed.
            woodParts[i]=new CombineInstance{mesh=wood[i].GetComponent<MeshFilter>().sharedMesh,transform=wood[i].transform.localToWorldMatrix};
            Object.Destroy(wood[i]);
        }
        Mesh woodMesh=new Mesh();woodMesh.CombineMeshes(woodParts);
        Mesh needleMesh=needles.Mesh();
        // These are 170 attempts, not 170 trees. Spots inside the rectangle z<80, -95<x<110 or
        // within 9 of the cross are skipped.
        for(int i=0;i<170;i++)
        {
            float x=Random.Range(-195,195),z=Random.Range(-125,215);
            if(z<80&&x>-95&&x<110)continue;
            if(world.DistanceToCross(new Vector2(x,z))<9)continue;
            GameObject tree=new GameObject("Borovice");tree.transform.SetParent(world.transform,false);
            // Every tree reuses the same two meshes, with its own scale between .75 and 1.55 and
            // its own yaw.
            tree.transform.position=Countryside.At(x,z);tree.transform.localScale=Vector3.one*Random.Range(.75f,1.55f);
            tree.transform.rotation=Quaternion.Euler(0,Random.Range(0,360),0);
            GameObject woodRenderer=Draw("Kmen a větve",woodMesh,bark,tree.transform),top=Draw("Jehličí",needleMesh,pine,tree.transform);
            // This single LOD entry culls both renderers once the tree covers less than 1.8% of
            // screen height.
            LODGroup lod=tree.AddComponent<LODGroup>();lod.SetLODs(new[]{new LOD(.018f,new[]{woodRenderer.GetComponent<Renderer>(),top.GetComponent<Renderer>()})});lod.RecalculateBounds();
        }
        // A 10×9 grid of 24-unit cells spans x from -100 to 140 and z from -24 to 192. Each cell
        // becomes at most one grass mesh.
        for(int row=0;row<9;row++)for(int column=0;column<10;column++)
        {
            float left=-100+column*24,bottom=-24+row*24;Cards bunches=new Cards();
            for(int tries=0;tries<100;tries++)
            {
                float x=left+Random.value*24,z=bottom+Random.value*24;
                if(x>-84&&x<-36&&z<-5||x>27&&x<103&&z<18||x>-28&&x<22&&z<16||world.DistanceToCross(new Vector2(x,z))<2.5f)continue;
                // Rejects the inside of the ellipse around (18,108) with half-axes 16 and 12
                // scaled by .95, that is 15.2 by 11.4. The reed ring is placed inside this
                // ellipse.
                if(new Vector2((x-18)/16,(z-108)/12).magnitude<.95f)continue;
                float size=Random.Range(.22f,.59f);Vector3 bottomCenter=Countryside.At(x,z,.015f);
                Color tint=Color.Lerp(new Color(.67f,.74f,.48f),new Color(.96f,.95f,.7f),Random.value);
                float turn=Random.Range(0,Mathf.PI);
                // Three cards 60° apart form a star, each 1.6 times as wide as it is tall.
                for(int i=0;i<3;i++){float angle=turn+i*Mathf.PI/3;
                    bunches.Add(bottomCenter,new Vector3(Mathf.Cos(angle),0,Mathf.Sin(angle))*size*1.6f,Vector3.up*size,tint);}
            }
            // A cell where all 100 tries were rejected gets no object.
            if(bunches.v.Count>0)
            {
                GameObject low=Draw("Luční tráva",bunches.Mesh(),grass,world.transform);
                // Grass disappears below 7% of screen height, far sooner than trees.
                LODGroup lod=low.AddComponent<LODGroup>();lod.SetLODs(new[]{new LOD(.07f,new[]{low.GetComponent<Renderer>()})});lod.RecalculateBounds();
            }
        }
        for(int i=0;i<48;i++)
        {
            // Only spots whose distance to the cross lies between 5 and 20 are kept.
            float x=Random.Range(-95,155),z=Random.Range(58,175),gap=world.DistanceToCross(new Vector2(x,z));
            if(gap<5||gap>20)continue;
            Cards bush=new Cards();
            for(int part=0;part<18;part++)
            {
                // The angle advances 2.4 radians per part, spreading 18 cards around a radius of
                // .7.
                float ring=part*2.4f;
                Vector3 at=new Vector3(Mathf.Sin(ring)*.7f,Random.value*.3f,Mathf.Cos(ring)*.7f);
                bush.Add(at,new Vector3(Mathf.Cos(ring),.1f,Mathf.Sin(ring))*1.5f,Vector3.up*Random.Range(.7f,1.3f),
                    new Color(.8f,.88f,.62f));
            }
            GameObject thickness=Draw("Nízké keře",bush.Mesh(),pine,world.transform);thickness.transform.position=Countryside.At(x,z);
        }
        Material reedStem=world.Mat("Rákos",new Color(.45f,.46f,.23f),null,.12f),cattail=world.Mat("Orobinec",new Color(.26f,.19f,.1f),null,.12f);
        List<GameObject> pond=new List<GameObject>();
        for(int i=0;i<90;i++)
        {
            // Stems land on an elliptical band around (18,108), 12–15 out along x and 9–11 along
            // z.
            float angle=Random.Range(0,Mathf.PI*2);Vector3 at=Countryside.At(18+Mathf.Sin(angle)*Random.Range(12,15),108+Mathf.Cos(angle)*Random.Range(9,11));float height=Random.Range(.9f,1.7f);
            pond.Add(Countryside.Beam("Stéblo",at,at+Vector3.up*height,.018f,reedStem,null));
            // The capsule head is centred .14 below the top of the stem.
            pond.Add(Countryside.Shape("Květ orobince",PrimitiveType.Capsule,at+Vector3.up*(height-.14f),new Vector3(.055f,.15f,.055f),cattail,null,false));
        }
        // worldPositionStays true keeps the positions the parts were created at.
        foreach(GameObject part in pond)part.transform.SetParent(world.transform,true);
    }
    /// <summary>
    /// Each Add appends one quad, and the lists grow in step: four vertices, normals, colours and
    /// UVs, plus six indices.
    /// </summary>
    class Cards
    {
        public List<Vector3> v=new List<Vector3>(),n=new List<Vector3>();public List<Vector2> uv=new List<Vector2>();public List<Color> colors=new List<Color>();public List<int> t=new List<int>();
        public void Add(Vector3 bottom,Vector3 right,Vector3 up,Color color)
        {
            int start=v.Count;v.Add(bottom-right*.5f);v.Add(bottom+right*.5f);v.Add(bottom+right*.5f+up);v.Add(bottom-right*.5f+up);
            // The normal is tilted 65% from the face normal toward straight up, so cards at
            // different angles shade more alike.
            Vector3 lighting=Vector3.Slerp(Vector3.Cross(right,up).normalized,Vector3.up,.65f);
            // The two bottom vertices get 70% of the colour, darkening the base of each card.
            for(int i=0;i<4;i++){n.Add(lighting);colors.Add(i<2?color*.7f:color);}
            uv.AddRange(new[]{new Vector2(0,0),new Vector2(1,0),new Vector2(1,1),new Vector2(0,1)});
            t.AddRange(new[]{start,start+2,start+1,start,start+3,start+2});
        }
        public Mesh Mesh()
        {
            // 16-bit indices reach only vertex 65535, so larger batches switch to 32-bit. The
            // pine's 500 needle cards make 2000 vertices, and a grass cell has at most 300 cards,
            // or 1200 vertices.
            Mesh m=new Mesh{indexFormat=v.Count>65535?UnityEngine.Rendering.IndexFormat.UInt32:UnityEngine.Rendering.IndexFormat.UInt16};
            m.SetVertices(v);m.SetNormals(n);m.SetUVs(0,uv);m.SetColors(colors);m.SetTriangles(t,0);m.RecalculateBounds();return m;
        }
    }
}
}
