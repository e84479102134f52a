/*
 * Builds a rope as a chain of hinged link objects and draws it with a LineRenderer. The first
 * GenerateLink call puts a link at the given body, hinges it there and measures the link height.
 * Each later call hangs a new link one height below the last, hinged to it. Update copies each
 * link's position into the line vertex matching its index. AttachFinalLink ties the last link to a
 * destination body, and Detach frees the first link.
 */
using System.Collections.Generic;
using UnityEngine;

public class Rope : MonoBehaviour
{
    public GameObject ropeLinkPrefab;

    [HideInInspector]
    public float length;

    [HideInInspector]
	public List<RopeLink> links = new List<RopeLink>();

	private LineRenderer _lineRenderer;
	/// <summary>
	/// Replaced by the first link's collider height, which spaces later links and is added to
	/// length for each link.
	/// </summary>
	private float _linkHeight = 0.1f;

	private void Awake()
	{
		_lineRenderer = GetComponent<LineRenderer>();
		_lineRenderer.sortingLayerName = "Ship";
	}

	private void Update()
	{
		if (links.Count > 0)
		{
			foreach (var link in links)
			{
				// Vertices are drawn at z = -5, whatever z the links themselves have.
				var position = new Vector3(link.transform.position.x, link.transform.position.y, -5);
				_lineRenderer.SetPosition(link.index, position);
			}
		}
	}
 
	public void GenerateLink(Rigidbody2D connection)
	{
		if (links.Count == 0)
		{
			var link = Instantiate(ropeLinkPrefab, connection.transform.position, Quaternion.identity);
			link.transform.SetParent(transform, true);
			link.GetComponent<HingeJoint2D>().connectedBody = connection;
			links.Add(link.GetComponent<RopeLink>());
			_linkHeight = link.GetComponent<Collider2D>().bounds.size.y;
			length += _linkHeight;
			
			// The vertex count follows the link count, so every link index must stay below it.
			_lineRenderer.SetVertexCount(links.Count);
			_lineRenderer.SetPosition(0, link.transform.position);
		}
		else
		{
			CreateChainLink(links.Count);
		}
	}

    public void AttachFinalLink(Rigidbody2D destination)
    {
		// Needs at least one link. The high angular drag damps the spinning of the end link.
		var body = links[links.Count - 1].GetComponent<Rigidbody2D>();
		body.angularDrag = 100;
		// The destination's own HingeJoint2D makes the connection and is enabled only here.
		var hingeJoint = destination.GetComponent<HingeJoint2D>();
		hingeJoint.connectedBody = body;
		hingeJoint.enabled = true;
    }

	public void Detach()
	{
		// Disabling the first link's hinge releases the rope from the body it was generated on.
		links[0].GetComponent<HingeJoint2D>().enabled = false;
	}
 
	private void CreateChainLink(int linkNumber)
	{
		var previousLink = links[links.Count - 1];

		var position = new Vector3(previousLink.transform.position.x, previousLink.transform.position.y - _linkHeight, previousLink.transform.position.z);
		var link = Instantiate(ropeLinkPrefab, position, Quaternion.identity);
		link.transform.SetParent(transform, true);
		link.transform.localScale = previousLink.transform.localScale;
		link.transform.name = "Link - " + linkNumber;
	
		var hingeJoint = link.GetComponent<HingeJoint2D>();
		hingeJoint.connectedBody = previousLink.GetComponent<Rigidbody2D>();
		// The hinge sits just below the new link's origin, and the connected anchor is worked out
		// from the current placement.
		hingeJoint.anchor = new Vector2(0.0f, -0.01f);
		hingeJoint.autoConfigureConnectedAnchor = true;

		var body = link.GetComponent<Rigidbody2D>();
		body.mass = 0.3f;
		body.drag = 1.0f;
		body.angularDrag = 0.4f;
		body.gravityScale = 1.0f;

		var ropeLink = link.GetComponent<RopeLink>();
		// The index equals the list position, which Update uses as the vertex slot.
		ropeLink.index = linkNumber;
		links.Add(ropeLink);
		length += _linkHeight;
		
		_lineRenderer.SetVertexCount(links.Count);
		_lineRenderer.SetPosition(linkNumber, links[linkNumber].transform.position);
	}
}
