/*
 * Holds a sprite animation as a tree of named actions, each holding named frames, each holding a
 * list of textured rectangular modules, and draws, edits and saves that tree. Each level's
 * writeXml nests its children's elements inside its own, and readXml rebuilds the same tree from
 * those elements. XFrame.init hands the OpenGL view to the frame's modules and must run before
 * mouse handling, since presses reach the editor form through it. A press on a frame hit-tests its
 * modules and stores the chosen one in a static field shared by all frames, so later moves and the
 * release go only to that module until the release clears it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using CsGL.OpenGL;
using System.Windows.Forms;

namespace AnimationEditor
{
	// xframe 是一个显示单帧的容器
	public class XFrame : IOpenglDisplay, IXEvent
	{
		public OpenGLBase ogb; // 这个只是 保存一个指针而已
		public string name;
		/// <summary>
		/// Modules are drawn in list order, and the last one hit in this order wins a mouse press.
		/// </summary>
		public ArrayList moudles = new ArrayList(); // 组成当前帧的模块
		public XFrame() { }

		/// <summary>
		/// Only modules already in the list get the view; a module added afterwards keeps a null
		/// ogb until init runs again.
		/// </summary>
		public void init(OpenGLBase ogb)
		{
			this.ogb = ogb;
			for (int i = 0; i < moudles.Count; i++)
			{
				(moudles[i] as XModule).ogb = this.ogb;
			}
		}
		public void draw()
		{
			for (int i = 0; i < moudles.Count; i++)
			{
				(moudles[i] as XModule).draw();
			}

		}
		public void add(XModule m)
		{
			moudles.Add(m);
		}

		/// <summary>
		/// Shared by every frame: set by XModule.OnMouseDown, cleared by XModule.OnMouseUp, and
		/// null while no press is in progress.
		/// </summary>
		static public XModule curentEventModule = null;
		public bool OnMouseDown(object sender, MouseEventArgs e)
		{
			bool bResult = false;
			XPoint pt = new XPoint(e.X,e.Y);
			// Every module whose rectangle holds the point gets the press, and each one sets
			// curentEventModule, so with overlaps the last hit in the list receives the later move
			// and up events.
			for (int i = 0; i < moudles.Count; i++)
			{
				if (CommonHelp.IsPointInRect(pt,
					(moudles[i] as XModule).dest, 
					(moudles[i] as XModule).width, 
					(moudles[i] as XModule).height))
				{ // 点在区域内
					(moudles[i] as XModule).OnMouseDown(this, e);
					bResult = true;
				}
			}
			// Right-clicking empty space opens the add-module menu. e.Y arrives counted up from the
			// bottom, so flipping it by screen height gives back the view's top-down y, where the
			// menu opens and which is stored.
			if (!bResult && e.Button == MouseButtons.Right)
			{
				(this.ogb.top_form as AnimationEditor).show_cms_view(ogb, e.X,XGData.screen_height - e.Y);
				(this.ogb.top_form as AnimationEditor).cms_data.frame	= this;
				(this.ogb.top_form as AnimationEditor).cms_data.x = e.X;
				(this.ogb.top_form as AnimationEditor).cms_data.y = XGData.screen_height - e.Y;
			}
			// Returns true even when no module was hit.
			return true;
		}
		public void OnMouseUp(object sender, MouseEventArgs e)
		{
			if (curentEventModule != null)
			{
				curentEventModule.OnMouseUp(this, e);
			}
		}

		public void OnMouseMove(object sender, MouseEventArgs e)
		{
			if (curentEventModule != null)
			{
				curentEventModule.OnMouseMove(this, e);
			}
			
		}

		//序列化 反序列化

		public virtual void writeXml(XmlTextWriter tw)
		{
			tw.WriteStartElement(XGData.Tag_Frame);
			XmlHelp.writeString(tw, "name", this.name, "");

			for (int i = 0; i < moudles.Count; i++)
			{
				(moudles[i] as XModule).writeXml(tw);
			}


			tw.WriteEndElement();
		}

		public void readXml(XmlElement e)
		{

			XmlHelp.readString(e,"name", ref name);
			XmlNodeList tags = e.ChildNodes;
			// foreach casts every child node to XmlElement, so a text or comment child would
			// throw; elements with other tags are skipped.
			foreach (XmlElement element in tags)
			{
				if (element.Name == XGData.Tag_Module)
				{
					// Modules read here get no ogb; init must be called on the frame before they
					// handle mouse presses.
					XModule m = new XModule();
					m.readXml(element);
					moudles.Add(m);
				}
			}
		}


	} // end of class



	
	public class XModule : IXEvent
	{
		public OpenGLBase ogb; // xglview 用来供数据的

		//以下字段会保存
		public float width; // 模块的宽度
		public float height; // 模块的高度
		public XPoint src = new XPoint();
		public XPoint dest = new XPoint();
		public XTexture2D texture;
		/// <summary>
		/// Pivot offset from dest, in the same pixel units; init puts it at the centre, so a 40x20
		/// module gets (20,10).
		/// </summary>
		public float jonitX;
		public float jonitY;


		public bool opRoate = false; // 旋转
		public float rotation = 0;//旋转度数
		public bool visable = true;

		/// <summary>
		/// Mouse position and dest captured when a move drag starts; OnMouseMove adds the mouse
		/// delta to startPos.
		/// </summary>
		System.Drawing.Point startPt = new System.Drawing.Point();
		XPoint startPos = new XPoint();

		public XModule() { }

		public void init(string fileName,float destx, float desty,float srcx,float srcy,float width,float height)
		{
			this.texture = XTextureMrg.getInstance().getTexture(fileName);
			src.x = srcx; src.y = srcy;
			this.dest.x = destx; this.dest.y = desty;
			this.width = width; this.height = height;

			jonitY = height / 2;
			jonitX = width / 2;
		}

		public bool OnMouseDown(object sender, MouseEventArgs e)
		{
			// Set before the switch, so this module receives moves and the release for any
			// operation, even one that prepares nothing here.
			XFrame.curentEventModule = this; // 此模块获得消息事件
			switch ((this.ogb.top_form as AnimationEditor).getCruOperation())
			{
				case optation.roatation:
					opRoate = true;
					break;
				case optation.transform:
					startPt.X = e.X;startPt.Y = e.Y;
					startPos.x = dest.x; startPos.y = dest.y;
					System.Console.WriteLine("start "+e.X + "  " + e.Y);
					break;
			}
			return true;
		}
		public void OnMouseUp(object sender, MouseEventArgs e)
		{
			opRoate = false;
			startPt.X = 0;
			startPt.Y = 0;
			XFrame.curentEventModule = null;
		}

		public void OnMouseMove(object sender, MouseEventArgs e)
		{
			switch ((this.ogb.top_form as AnimationEditor).getCruOperation())
			{
				case optation.roatation:
					opt_roatation(e);
					break;
				case optation.transform:
					// Example: a press at (50,60) with dest (100,100), then a move to (70,55),
					// gives dest (120,95).
					dest.x = startPos.x + e.X - startPt.X;
					dest.y = startPos.y + e.Y - startPt.Y;
					System.Console.WriteLine(dest.x + "  " + dest.y+"  "+e.X+"  "+e.Y);
					break;
			}
			
		}

		void opt_roatation(MouseEventArgs e)
		{
			// The angle is measured from the module's on-screen pivot, dest plus joint, which is
			// where transform() turns it and draw() shows the guide cross.
			float x = e.X - dest.x - jonitX;
			float y = e.Y - dest.y - jonitY;
			// For x > 0 the angle lies in -90..90 degrees; for x < 0 it is mirrored into 90..270;
			// for x == 0 rotation keeps its last value. Example: x = -10, y = 10 gives atan(1) =
			// 45, so rotation = 135.
			if (x > 0)
			{
				rotation = 180 * (float)Math.Atan(y / x) / (float)Math.PI;
			}
			else if (x < 0)
			{
				rotation = 180 * (float)Math.Atan(y / -x) / (float)Math.PI;
				rotation = 180 - rotation;
			}
		}


		public void draw()
		{
			// While a rotation drag is active, draws a guide cross at the pivot and a 100-unit
			// line along the current angle.
			if (opRoate)
			{
				OpenglHelp.drawCross(dest.x + jonitX, jonitY + dest.y, width);
				OpenglHelp.drawLine(dest.x + jonitX,jonitY + dest.y,dest.x + jonitX+100*(float)Math.Cos(rotation / 180 * Math.PI),dest.y + jonitY+ 100*(float)Math.Sin(rotation / 180 * Math.PI));
			}
			OpenGL.glMatrixMode(OpenGL.GL_MODELVIEW);

			// The push and pop keep this module's translate and rotate from carrying into the next
			// module's draw.
			OpenGL.glPushMatrix();

			
			this.transform();
			if (this.visable)
			{
				// Drawn at the origin because transform has already placed it; hidden modules
				// still run the matrix steps.
				texture.draw(0f,0f, src.x, src.y, width, height, XGData.screen_widht, XGData.screen_height);
			}

			OpenGL.glPopMatrix();
		}


		void transform() // 旋转常用
		{
			// The joint translations are divided by screen size, as the texture draw call uses the
			// view's 0..1 coordinates. This pair of translations around glRotatef makes the
			// rotation pivot on dest plus joint. For example, dest (100,50) and joint (20,10) on a
			// 600x400 view pivots at (0.2, 0.15).
			OpenGL.glTranslatef((dest.x + jonitX) / XGData.screen_widht, (dest.y + jonitY) / XGData.screen_height,0);//平移

			OpenGL.glRotatef(rotation, 0, 0, 1);//旋转
			OpenGL.glTranslatef(-(dest.x + jonitX)/XGData.screen_widht, -(jonitY + dest.y) / XGData.screen_height, 0);//平移

			// Issued last, this translation is the first applied to the vertices: it moves the
			// texture from the origin to dest, and only then does the rotation pair turn it about
			// the pivot.
			OpenGL.glTranslatef(dest.x/XGData.screen_widht,dest.y/XGData.screen_height,0);

		}

		public virtual void writeXml(XmlTextWriter tw)
		{
			tw.WriteStartElement(XGData.Tag_Module);
			// readXml reads these same attribute names back, so renaming one here needs the same
			// change there.
			XmlHelp.writeFloat(tw, "srcX", this.src.x, 0);
			XmlHelp.writeFloat(tw, "srcY", this.src.y, 0);
			XmlHelp.writeFloat(tw, "destX", this.dest.x, 0);
			XmlHelp.writeFloat(tw, "destY", this.dest.y, 0);
			XmlHelp.writeFloat(tw, "width", this.width, 0);
			XmlHelp.writeFloat(tw, "height", this.height, 0);
			XmlHelp.writeFloat(tw, "jonitX", this.jonitX, 0);
			XmlHelp.writeFloat(tw, "jonitY", this.jonitY, 0);
			XmlHelp.writeFloat(tw, "rotation", this.rotation, 0);
			
			texture.writeXml(tw);

			tw.WriteEndElement();
		}

		public void readXml(XmlElement e)
		{
			XmlHelp.readFloat(e, "srcX", ref src.x);
			XmlHelp.readFloat(e, "srcY", ref src.y);
			XmlHelp.readFloat(e, "destX", ref dest.x);
			XmlHelp.readFloat(e, "destY", ref dest.y);
			XmlHelp.readFloat(e, "width", ref width);
			XmlHelp.readFloat(e, "height", ref height);
			XmlHelp.readFloat(e, "jonitX", ref jonitX);
			XmlHelp.readFloat(e, "jonitY", ref jonitY);
			XmlHelp.readFloat(e, "rotation", ref rotation);
		
			XmlNodeList tags = e.ChildNodes;
			foreach (XmlElement element in tags)
			{
				if (element.Name == XGData.Tag_Texture)
				{
					XTexture2D tex = new XTexture2D();
					tex.readXml(element);
					// The parsed texture only supplies values; the stored object comes from
					// XTextureMrg by name and then has its width, height and name overwritten with
					// the parsed ones.
					this.texture = XTextureMrg.getInstance().getTexture(tex.texture_name);
					this.texture.width = tex.width;
					this.texture.height = tex.height;
					this.texture.texture_name = tex.texture_name;
				}
			}

		}

	} // end of class XModule


	public class XPoint
	{
		public float x;
		public float y;
		public XPoint() { }
		public XPoint(float x, float y) { this.x = x; this.y = y; }
	} // end of class
	
	class CommonHelp
	{
		/// <summary>
		/// Edges count as inside: with dest (10,10) and size 20x20, (30,30) is a hit and (30.5,30)
		/// is not.
		/// </summary>
		static public bool IsPointInRect(XPoint pt, XPoint dest, float width, float height)
		{
			if (pt.x < dest.x)
				return false;
			if (pt.y < dest.y)
				return false;
			if (pt.x > dest.x + width)
				return false;
			if (pt.y > dest.y + height)
				return false;
			return true;
		}

	} // end of class

	public class XAction
	{
		//序列化序列 反序列化
		public string name;
		public Dictionary<string, XFrame> frames = new Dictionary<string, XFrame>();
		public XAction() { }

		/// <summary>
		/// A duplicate key returns false and leaves the existing frame in place; remove likewise
		/// returns false for an unknown key.
		/// </summary>
		public bool add(string name, XFrame frame)
		{
			if (frames.ContainsKey(name))
				return false;
			frames.Add(name, frame);
			return true;
		}
		public bool remove(string name)
		{
			if (!frames.ContainsKey(name))
				return false;
			frames.Remove(name);
			return true;
		}

		//update_lb_frame
		public void update_lb(ListBox lb)
		{
			lb.Items.Clear();
			foreach (KeyValuePair<string, XFrame> kv in this.frames)
			{
				lb.Items.Add(kv.Key);
			}
		}

		public virtual void writeXml(XmlTextWriter tw)
		{
			tw.WriteStartElement(XGData.Tag_Action);
			XmlHelp.writeString(tw, "name", this.name, "");
			foreach (KeyValuePair<string, XFrame> kv in this.frames)
			{
				// Dictionary keys are not written; on reading each frame is keyed by its own name
				// attribute, so a key added under a different name is not kept.
				kv.Value.writeXml(tw);
			}


			tw.WriteEndElement();
		}

		public void readXml(XmlElement e)
		{
			XmlHelp.readString(e, "name", ref name);
			XmlNodeList tags = e.ChildNodes;
			foreach (XmlElement element in tags)
			{
				if (element.Name == XGData.Tag_Frame)
				{
					XFrame m = new XFrame();
					m.readXml(element);
					// Two frames with the same name make Dictionary.Add throw here, unlike add,
					// which returns false.
					frames.Add(m.name, m);
				}
			}
		}

	} // end of class


	public class XAnimation
	{
		public string name;

		//以下字段会保存
		public Dictionary<string, XAction> actions = new Dictionary<string, XAction>();
		public XAnimation() { }
		public XAnimation(string name) { this.name = name; }
		/// <summary>
		/// A duplicate key returns false and leaves the existing action in place.
		/// </summary>
		public bool add(string name, XAction act)
		{
			if (actions.ContainsKey(name))
				return false;
			actions.Add(name, act);
			return true;
		}
		public bool remove(string name)
		{
			if (!actions.ContainsKey(name))
				return false;
			actions.Remove(name);
			return true;
		}



		// 辅助函数
		public void update_lb(ListBox lb)
		{
			lb.Items.Clear();
			foreach (KeyValuePair<string, XAction> kv in this.actions)
			{
				lb.Items.Add(kv.Key);
			}
		}



		//序列化 反序列化
		public virtual void writeXml(XmlTextWriter tw)
		{
			tw.WriteStartElement(XGData.Tag_Animation);
			XmlHelp.writeString(tw, "name", this.name, "");
			foreach (KeyValuePair<string, XAction> kv in this.actions)
			{
				// As with frames, the key is not saved; reading keys each action by its name
				// attribute.
				kv.Value.writeXml(tw);
			}


			tw.WriteEndElement();
		}

		public void readXml(XmlElement e)
		{
			XmlHelp.readString(e, "name", ref name);
			XmlNodeList tags = e.ChildNodes;
			foreach (XmlElement element in tags)
			{
				if (element.Name == XGData.Tag_Action)
				{
					XAction m = new XAction();
					m.readXml(element);
					// Two actions with the same name make Dictionary.Add throw.
					actions.Add(m.name, m);
				}
			}
		}


	} // end of class

}
