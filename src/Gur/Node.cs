/*
 * A tree node that carries an id, a type, a status flag, an evaluation label, a value and a path,
 * and holds its children in the order they were added. Children are added with AddSon and read
 * back with GetSons. ShowSons writes the subtree to the console and SonsString returns the same
 * layout as text. Both indent a node by three spaces per depth level and then recurse into its
 * children one level deeper. The console version shows Status where the text version shows Eval.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Rendavan.Gur
{
    public class Node
    {
        private string id;

        private string type = null;

        private bool status = true;

        //Node trails
        private string nodeValue;

        private string nodePath;

        /// <summary>
        /// Label shown in brackets by SonsString; it stays 'NE' until Eval is set.
        /// </summary>
        private string eval = "NE";

        private string attribute = null;

        /// <summary>
        /// The children are keyed by the child count at insertion time, so they keep that order.
        /// </summary>
        private SortedList sons;

       
       
        /// <summary>
        /// The child list starts empty, and Attribute, NodeValue and NodePath stay null until set.
        /// </summary>
        public Node(string ID, string type)
        {
            this.id = ID;
            this.Type = type;
            this.sons = new SortedList();
        }
        public string Attribute
        {
            set {this.attribute = value;}
            get { return this.attribute; }
        }

        public bool Status
        {
            set { this.status = value; }
            get { return this.status; }
        }

        public string Eval
        {
            set { this.eval = value; }
            get { return this.eval; }
        }

        public string Id
        {
            set { this.id = value; }
            get { return this.id; }
        }

        public string Type
        {
            set { this.type = value; }
            get { return this.type; }
        }

        /// <summary>
        /// The key is the current count, so keys are 0, 1, 2 and so on. AddSon never replaces an
        /// existing child.
        /// </summary>
        public void AddSon(Node n)
        {
            int position = this.sons.Count;
            this.sons.Add(position, n);
        }

        public int CountSons()
        {
            return this.sons.Count;
        }

        /// <summary>
        /// Builds a new array on each call, in insertion order because the keys 0, 1, 2 sort that
        /// way. Replacing entries in the array does not change the node's children, though the Node
        /// objects are the same instances.
        /// </summary>
        public Node[] GetSons()
        {
            Node[] sonArray = new Node[this.CountSons()];

            for (int i = 0; i < this.CountSons(); i++)
            {
                sonArray[i] = (Node)this.sons.GetByIndex(i);
            }
            return sonArray;
        }

        public string NodeValue
        {
            set { this.nodeValue = value; }
            get { return this.nodeValue; }
        }

        public string NodePath
        {
            set { this.nodePath = value; }
            get { return this.nodePath; }
        }

        public void Show()
        {
            Console.WriteLine(this.Id + "->" + this.Type + ", " + this.Status + ", " + this.NodeValue + ", " + this.NodePath);
        }

        /// <summary>
        /// i is the depth: the line is indented three spaces per level, so depth 2 gives six
        /// spaces, and children are printed at i + 1. inf selects the detail: 0 and 1 show id and
        /// status, 2 adds NodeValue, and 3 adds NodePath as well. Any other value prints nothing
        /// for this node but still visits its children.
        /// </summary>
        public void ShowSons(int i, int inf)
        {
            string blanks = "";
             Node temp;

            for (int n = i; n > 0; n--)
            {
                blanks += "   ";
            }

            i = i + 1;
            int SonsNumber = this.sons.Count;

            switch (inf)
            {
                case 0:
                    Console.WriteLine(blanks + "-{0} ({1})", this.Id, this.Status);
                    break;
                case 1:
                    Console.WriteLine(blanks + "-{0} ({1})", this.Id, this.Status);
                    break;
                case 2:
                    Console.WriteLine(blanks + "-{0} ({1}), {2}", this.Id, this.Status, this.NodeValue);
                    break;
                case 3:
                    Console.WriteLine(blanks + "-{0} ({1}), {2}, {3}", this.Id, this.Status, this.NodeValue,this.NodePath);
                    break;
            }

            for (int j = 0; j < SonsNumber; j++)
            {
                temp = (Node)this.sons.GetByIndex(j);
                temp.ShowSons(i, inf);
            }

        }

        /// <summary>
        /// Same traversal and inf levels as ShowSons, but the lines are collected, each ended by
        /// Environment.NewLine, with Eval in brackets instead of Status. A node at depth 1 with id
        /// 'a' and inf 0 gives three spaces, '-a(NE)' and a newline.
        /// </summary>
        public string SonsString(int i, int inf)
        {
            string blanks = "";
            StringBuilder sBuilder= new StringBuilder();
             Node temp;

            for (int n = i; n > 0; n--)
            {
                blanks += "   ";
            }

            i = i + 1;
            int SonsNumber = this.sons.Count;

            switch (inf)
            {
                case 0:
                    sBuilder.Append(blanks + "-" + this.Id + "(" + this.Eval + ")"+System.Environment.NewLine);
                    break;
                case 1:
                    sBuilder.Append(blanks + "-" + this.Id + "(" + this.Eval + ")" + System.Environment.NewLine);
                    break;
                case 2:
                    sBuilder.Append(blanks + "-" + this.Id + "(" + this.Eval + "), " + this.NodeValue + System.Environment.NewLine);
                    break;
                case 3:
                    sBuilder.Append(blanks + "-" + this.Id + "(" + this.Eval + "), " + this.NodeValue + ", " + this.NodePath+System.Environment.NewLine);
                    break;
            }

            for (int j = 0; j < SonsNumber; j++)
            {
                temp = (Node)this.sons.GetByIndex(j);
                sBuilder.Append(temp.SonsString(i, inf));
            }

            return sBuilder.ToString();
        }
    }
}
