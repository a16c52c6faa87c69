/*
 * Dents the mesh near a hit point with random vertex offsets and raises nearby lights by 3000
 * local units, which resetea undoes. Start must finish before NearestVertexTo has any effect.
 */
using UnityEngine;
using System.Collections;
public class deformacion_jose : MonoBehaviour {
	Mesh mesh, mesh2;
	public Transform[] luces_freno;
	Vector3 vecRandom;
	Vector3[] vertices;
	Vector3[] orig_vertices;
	Vector3 lastVector = new Vector3();
		float minDistanceSqr;
	int indice = 0;
	public bool comienza = false;

	IEnumerator  Start (){
		// Runs one second after start; until comienza turns true below, NearestVertexTo does
		// nothing.
		yield return new WaitForSeconds(1);
		mesh = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh;
		mesh2 = mesh;
		vertices = mesh.vertices;
		// Unity's mesh.vertices returns a new array on each read, so orig_vertices stays separate
		// from the working vertices array.
		orig_vertices = mesh.vertices;
		minDistanceSqr = 0;
		resetea();
		comienza = true;
	}
	
	/// <summary>
	/// Restores the undented mesh and moves each light back down by 3000 until it is no longer above 2000.
	/// </summary>
	public virtual void resetea (){
		mesh.vertices = orig_vertices;
		vertices = mesh.vertices;
		foreach(Transform i in luces_freno){
			while(i.localPosition.y > 2000){
				Vector3 pos = i.localPosition;
				pos.y = pos.y - 3000;
				i.localPosition = pos;
			}
		}
		
	}
	public virtual void  NearestVertexTo ( Vector3 point, float cuanto  ){
		if(comienza){
			Vector3 point2 = point;
			point = transform.InverseTransformPoint(point);
			Vector3 nearestVertex = Vector3.zero;
			int currentVertex =0;
			foreach (Vector3 vertex in vertices)  {
				// Each axis gets an offset from 0 to cuanto.
				vecRandom = new Vector3(Random.value, Random.value, Random.value) * cuanto;
				Vector3 diff = point - vertex;
				float distance = diff.sqrMagnitude;
				// The squared distance is compared with cuanto, so the radius is its square root:
				// cuanto 0.25 reaches vertices within 0.5 local units. Each is set from its
				// original position, so repeated hits replace the dent rather than adding to it.
				if (distance < cuanto){
					vertices[currentVertex] = orig_vertices[currentVertex]+vecRandom;
				}
				currentVertex++;
			}
			mesh.vertices = vertices;
			foreach(Transform i in luces_freno){
				Vector3 diff = point2 - i.position;
				// Uses the world-space hit point, so lights within one world unit are raised.
				if (diff.sqrMagnitude < 1){
					Vector3 pos = i.localPosition;
					pos.y = pos.y + 3000;
					i.localPosition = pos;
				}
			}
			// When lights 4 and 5 are both raised, lights 6, 7 and 8 are raised as well; this
			// needs at least nine entries in luces_freno.
			if(luces_freno[4].localPosition.y > 2000){
				if(luces_freno[5].localPosition.y > 2000){
					Vector3 pos = luces_freno[6].localPosition;
					pos.y = pos.y + 3000;
					luces_freno[6].localPosition = pos;
					pos = luces_freno[7].localPosition;
					pos.y = pos.y + 3000;
					luces_freno[7].localPosition = pos;
					pos = luces_freno[8].localPosition;
					pos.y = pos.y + 3000;
					luces_freno[8].localPosition = pos;
				}
			}
		}
	}
}
